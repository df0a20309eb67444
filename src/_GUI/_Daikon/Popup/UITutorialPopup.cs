/*
 * A single shared popup that places a tutorial dialog on screen and can close it after a timeout.
 * Awake stores the static instance, registers debug-console commands that show sample text in each
 * dialog size, caches the screen size and hides itself. ShowPopupProportional closes any dialog
 * already visible and cancels any pending timer. It then starts a new timer when the time is
 * positive and turns a 0–1 screen position into pixels from the cached size before handing
 * everything to the dialog. When the timer runs out it closes the dialog through
 * CloseDontShowByKey.
 */
using System.Collections;
using UnityEngine;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Popup
{
    public class UITutorialPopup : UIElement
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy; the static console commands reach the popup
        /// through it.
        /// </summary>
        public static UITutorialPopup instance;

        public Vector2 offset;

        /// <summary>
        /// Read once in Awake; every position passed to ShowPopupProportional is scaled by this
        /// value.
        /// </summary>
        private Vector2 screenSize;

        public UITutorialDialog Dialog;

        private float currentPopupSizeMultipler = 0f;

        /// <summary>
        /// Handle of the running auto-close coroutine, or null when none runs; kept so that a new
        /// popup can stop the previous timer.
        /// </summary>
        private Coroutine closeTimer;

        protected override void Awake()
        {
            instance = this;
            base.Awake();
            DebugConsole.RegisterCommand("testtutorial", TestTutorial);
            DebugConsole.RegisterCommand("testtutorialtime", TestTutorialTime);

            DebugConsole.RegisterCommand("tut0", TestTutorial0);
            DebugConsole.RegisterCommand("tut1", TestTutorial1);
            DebugConsole.RegisterCommand("tut2", TestTutorial2);

            screenSize = Control.GetManager().GetScreenSize();
            Hide();
        }

        private static object TestTutorial(string[] strings)
        {
            // Remove(0) drops every character of the first element. With more elements the joined
            // text therefore starts with a space, and with exactly one element the built-in sample
            // text is shown.
            strings[0] = strings[0].Remove(0);

            instance.ShowPopupProportional(
                strings.Length != 1
                    ? string.Join(" ", strings)
                    : "Lorem ipsum dolor sit amet enim. Etiam ullamcorper. Suspendisse a pellentesque dui, non felis. Maecenas malesuada elit lectus felis, malesuada ultricies. Curabitur et ligula. Ut molestie a, ultricies porta urna.", DialogSize.Small, (a) =>
                    {
                        Debug.Log("dont show = " + a);
                    }, DialogType.OneOkButton);
            return "invoked";
        }

        /// <summary>
        /// Like TestTutorial, but places the dialog at 10% of screen width and 70% of height, with
        /// no timer and the background collider turned off.
        /// </summary>
        private static object TestTutorial0(string[] strings)
        {
            strings[0] = strings[0].Remove(0);

            instance.ShowPopupProportional(
                strings.Length != 1
                    ? string.Join(" ", strings)
                    : "Lorem ipsum dolor sit amet enim. Etiam ullamcorper. Suspendisse a pellentesque dui, non felis. Maecenas malesuada elit lectus felis, malesuada ultricies. Curabitur et ligula. Ut molestie a, ultricies porta urna.", new Vector2(0.1f,0.7f), DialogSize.Small, (a) =>
                    {
                        Debug.Log("dont show = " + a);
                    }, DialogType.OneOkButton, 0f, false);
            return "invoked";
        }

        /// <summary>
        /// Same sample as TestTutorial, shown in the medium dialog size.
        /// </summary>
        private static object TestTutorial1(string[] strings)
        {
            strings[0] = strings[0].Remove(0);

            instance.ShowPopupProportional(
                strings.Length != 1
                    ? string.Join(" ", strings)
                    : "Lorem ipsum dolor sit amet enim. Etiam ullamcorper. Suspendisse a pellentesque dui, non felis. Maecenas malesuada elit lectus felis, malesuada ultricies. Curabitur et ligula. Ut molestie a, ultricies porta urna.", DialogSize.Medium, (a) =>
                    {
                        Debug.Log("dont show = " + a);
                    }, DialogType.OneOkButton);
            return "invoked";
        }

        /// <summary>
        /// Same sample as TestTutorial, shown in the big dialog size.
        /// </summary>
        private static object TestTutorial2(string[] strings)
        {
            strings[0] = strings[0].Remove(0);

            instance.ShowPopupProportional(
                strings.Length != 1
                    ? string.Join(" ", strings)
                    : "Lorem ipsum dolor sit amet enim. Etiam ullamcorper. Suspendisse a pellentesque dui, non felis. Maecenas malesuada elit lectus felis, malesuada ultricies. Curabitur et ligula. Ut molestie a, ultricies porta urna.", DialogSize.Big, (a) =>
                    {
                        Debug.Log("dont show = " + a);
                    }, DialogType.OneOkButton);
            return "invoked";
        }

        /// <summary>
        /// Unlike the other commands, this one keeps the first argument, uses normal buttons and
        /// passes a 3-second timeout so the timer closes the dialog.
        /// </summary>
        private static object TestTutorialTime(string[] strings)
        {
            instance.ShowPopupProportional(
                strings.Length != 1
                    ? string.Join(" ", strings)
                    : "Lorem ipsum dolor sit amet enim. Etiam ullamcorper. Suspendisse a pellentesque dui, non felis. Maecenas malesuada elit lectus felis, malesuada ultricies. Curabitur et ligula. Ut molestie a, ultricies porta urna.", DialogSize.Small, (a) =>
                    {
                        Debug.Log("closed by time, dont show = " + a);
                    }, DialogType.NormalButtons, 3);
            return "invoked";
        }

        /// <summary>
        /// Centres the dialog by passing (0.5, 0.5) to the positional overload.
        /// </summary>
        public void ShowPopupProportional(string text, DialogSize size, OnTutorialMessageClose closeDelegate, DialogType dialogType, float time = 0f, bool backgroundColliderActive = true)
        {
            var position = new Vector2(0.5f, 0.5f);
            ShowPopupProportional(text, position, size, closeDelegate, dialogType, time, backgroundColliderActive);
        }

        public void ShowPopupProportional(string text, Vector2 position, DialogSize size, OnTutorialMessageClose closeDelegate, DialogType dialogType, float time = 0f, bool backgroundColliderActive = true)
        {
            // A dialog already on screen is closed through CloseByKey before the new one replaces
            // it.
            if (Dialog.IsVisible)
            {
                HidePopup();
            }

            // Stops an earlier timer so that it cannot close the dialog shown below.
            if (closeTimer != null)
            {
                StopCoroutine(closeTimer);
                closeTimer = null;
            }

            if (time > 0)
            {
                closeTimer = StartCoroutine(CountTimeToClose(time));
            }

            // Each coordinate is clamped to 0–1 and then scaled. For example, (0.1, 0.7) on a
            // cached 1920×1080 screen gives (192, 756), and (1.4, -0.2) is first clamped to (1,
            // 0).
            position.x = Mathf.Clamp01(position.x) * screenSize.x;
            position.y = Mathf.Clamp01(position.y) * screenSize.y;
            Dialog.ShowDialog(text, position, closeDelegate, size, dialogType, backgroundColliderActive);
        }

        private IEnumerator CountTimeToClose(float time)
        {
            // Subtracts each frame's delta time. Because the loop runs while time is at least
            // zero, the close happens on the first frame after the remaining time drops below
            // zero.
            while (time >= 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            Dialog.CloseDontShowByKey();
        }

        public void HidePopup()
        {
            Dialog.CloseByKey();
        }

        /// <summary>
        /// Hides the dialog directly instead of going through CloseByKey as HidePopup does.
        /// </summary>
        public void HideOnBack()
        {
            Dialog.Hide();
        }

        void OnDestroy()
        {
            instance = null;
        }
    }
}
