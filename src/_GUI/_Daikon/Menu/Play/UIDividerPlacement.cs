/*
 * Keeps a divider sprite vertically centred in the gap between two containers, and recalculates
 * its position whenever the sprite changes size or is shown.
 */
using System.Collections;
using UnityEngine;

namespace _GUI._Daikon.Menu.Play
{
    public class UIDividerPlacement : MonoBehaviour
    {
        public dfControl containerUp;
        public dfControl containerDown;
        dfSprite Control;
        public bool useParent = true;

        void Start()
        {
            Control = GetComponent<dfSprite>();
            Control.SizeChanged += OnControlSizedChangedEvent;
            Control.ControlShown += HandleControlShown;
            // Places the divider once at start, without waiting for a size event.
            OnControlSizedChangedEvent(Control, Control.Size);
        }

        void HandleControlShown(dfControl control, bool value)
        {
            OnControlSizedChangedEvent(Control, Control.Size);
        }

        void OnControlSizedChangedEvent(dfControl control, Vector2 value)
        {
            StartCoroutine(ChangePosition());
        }

        /// <summary>
        /// Waits three frames before reading positions. Example with useParent: the up container is
        /// at y 10 inside a parent at y 0, with height 40, so its bottom is at 50. The down
        /// container is at 90, which gives space 40. A divider of height 4 gets y = 90 - 20 - 2 =
        /// 68, which centres it at 70.
        /// </summary>
        IEnumerator ChangePosition()
        {
            yield return null;
            yield return null;
            yield return null;

            Vector3 controlPosition = Control.Position;
            float space = 0;

            // useParent adds the parent's offset, for an up container whose position is relative
            // to its own parent.
            if (useParent)
            {
                space = containerDown.RelativePosition.y - (containerUp.RelativePosition.y + containerUp.Parent.RelativePosition.y + containerUp.Height);
            }
            else
            {
                space = containerDown.RelativePosition.y - (containerUp.RelativePosition.y + containerUp.Height);
            }
            Control.RelativePosition = new Vector3(controlPosition.x, containerDown.RelativePosition.y - space / 2 - Control.Height / 2, controlPosition.z);
        }
    }
}
