/*
 * MouseDown on the attached dfControl starts a drag and records the cursor's x. Update then turns
 * the target by the x change every frame until the drag ends. Target is looked up again on each
 * use, so a preview that appears or goes away mid-drag is handled. The rotation from the first
 * drag is stored once, and ResetRotation restores it.
 */
using _GUI._Daikon.Menu.Profile;
using UnityEngine;

namespace _GUI._Daikon.Menu
{
    /// <summary>
    /// Drag area over the character preview: dragging it sideways turns the previewed heroes
    /// (OutGameCharacterPreview.heroPosition) around the vertical axis, rotationSpeed degrees per
    /// pixel. With a characterMenu set, turning works only while that menu shows the 3D model.
    /// ResetRotation turns them back to where they stood before the first drag.
    /// </summary>
    public class CharacterRotation : MonoBehaviour
    {
        public float rotationSpeed = 0.5f;
        public UICharacterMenu characterMenu;

        private dfControl control;
        private bool dragging;
        /// <summary>
        /// Cursor x in screen pixels at the last applied step. Each Update rotates by the change
        /// since then, not since the drag began.
        /// </summary>
        private float lastMouseX;
        private bool startRotationKept;
        private Quaternion startRotation;

        private void Awake()
        {
            control = GetComponent<dfControl>();
            if (control != null)
            {
                control.MouseDown += OnMouseDown;
                control.MouseUp += OnMouseUp;
            }
        }

        private void OnDestroy()
        {
            if (control != null)
            {
                control.MouseDown -= OnMouseDown;
                control.MouseUp -= OnMouseUp;
            }
        }

        private Transform Target
        {
            get
            {
                if (OutGameCharacterPreview.instance == null)
                    return null;
                return OutGameCharacterPreview.instance.heroPosition;
            }
        }

        private bool CanRotate
        {
            get { return characterMenu == null || characterMenu.CanRotateCharacter(); }
        }

        public void OnMouseDown(dfControl source, dfMouseEventArgs mouseEvent)
        {
            if (!CanRotate || Target == null)
                return;

            if (!startRotationKept)
            {
                // Stored only on the very first drag, so later drags never move the point
                // ResetRotation returns to.
                startRotation = Target.localRotation;
                startRotationKept = true;
            }

            dragging = true;
            lastMouseX = Input.mousePosition.x;
        }

        public void OnMouseUp(dfControl source, dfMouseEventArgs mouseEvent)
        {
            dragging = false;
        }

        private void Update()
        {
            if (!dragging)
                return;

            Transform target = Target;
            // Ends the drag by itself when the left button is up, the preview is gone or the menu
            // forbids turning. It doesn't depend on MouseUp alone.
            if (!Input.GetMouseButton(0) || target == null || !CanRotate)
            {
                dragging = false;
                return;
            }

            float mouseX = Input.mousePosition.x;
            // Dragging 20 pixels right gives (x - (x + 20)) * 0.5 = -10 degrees about the target's
            // own up axis. Dragging left turns the other way.
            target.Rotate(Vector3.up, (lastMouseX - mouseX) * rotationSpeed);
            lastMouseX = mouseX;
        }

        public void ResetRotation()
        {
            dragging = false;
            Transform target = Target;
            // Does nothing before the first drag, since no start rotation has been stored yet.
            if (target != null && startRotationKept)
                target.localRotation = startRotation;
        }
    }
}
