/*
 * Timed message line. Show(time, message) sets the text and a hide deadline, Update hides the line
 * once that deadline passes, and Hide always clears the text. Passing float.PositiveInfinity keeps
 * the message until Hide is called.
 */
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    public class HUDQuickMessage : HUDElement
    {
        public dfLabel labelMessage;

        private float hideTime;

        protected override void Start()
        {
            Hide();
        }

        public void Show(float time, string message)
        {
            if (time != float.PositiveInfinity)
            {
                hideTime = Time.time + time;
            }
            else
            {
                hideTime = float.PositiveInfinity;
            }
            labelMessage.Text = message;
            Show();
        }

        public override void Hide()
        {
            labelMessage.Text = string.Empty;
            base.Hide();
        }

        private void Update()
        {
            if (!IsVisible)
            {
                return;
            }
            // Checking the text length skips the hide once the label is already empty.
            if (hideTime < Time.time && labelMessage.Text.Length > 0)
            {
                Hide();
            }
        }
    }
}
