/*
 * Keeps two containers placed around a divider. Once at Start and after each size change, a
 * coroutine waits one frame and then sets their y positions from the divider's position and size.
 */
using System.Collections;
using _GUI._Daikon.Core;
using UnityEngine;

namespace _GUI._Daikon.Menu.Play
{
    public class UIPlayMenuButtonsPlacement : UIElement
    {
        public dfControl Divider;
        public dfControl buttonUp;
        public dfControl containerUp;
        public dfControl containerDown;

        public float spaceLength = 10f;

        protected override void Start()
        {
            Control.SizeChanged += OnControlSizedChanged;
            OnControlSizedChanged(Control, Control.Size); 
        }

        private void OnControlSizedChanged(dfControl control, Vector2 value)
        {
            StartCoroutine(ChangePosition());
        }

        private IEnumerator ChangePosition()
        {
            // Waits one frame, so the positions are read on the frame after the size change.
            yield return null;
            var containerUpPosition = containerUp.Position;
            // Example: divider y 100, buttonUp height 40 and space 10 give containerUp y 130; with
            // divider height 20, containerDown y is 100 - 20 + 10 = 90.
            containerUpPosition.y = Divider.Position.y + buttonUp.Size.y - spaceLength;
            containerUp.Position = containerUpPosition;
            var containerDownPosition = containerDown.Position;
            containerDownPosition.y = Divider.Position.y - Divider.Size.y + spaceLength;
            containerDown.Position = containerDownPosition;
        }
    }
}
