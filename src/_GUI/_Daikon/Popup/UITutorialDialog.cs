/*
 * Shows a tutorial message window in one of three sizes over an optional full-screen background,
 * and fades it in and out. ShowDialog hides the previous window, picks and positions the new one,
 * sets its buttons for the DialogType, stores the close delegate and starts FadeIn. The close
 * handlers start FadeOut, which calls that delegate with the don't-show flag and then hides
 * everything. The fadingIn and fadingOut flags let whichever fade starts later cancel the other.
 */
using System;
using System.Collections;
using _GUI._Daikon.Core;
using Assets._Others.Tools;
using UnityEngine;

namespace _GUI._Daikon.Popup
{
    public delegate void OnTutorialMessageClose(bool dontShow);
    public enum DialogSize
    {
        Small,
        Medium,
        Big
    }
    public enum DialogType
    {
        NormalButtons,
        NoneButtons,
        OneOkButton
    }
    public class UITutorialDialog : UIElement
    {
        public static UITutorialDialog instance;

        [HideInInspector]
        public DialogType dialogType;
        public dfControl FullScreenBackgroundContainer;
        public dfControl FullScreenBackground;
        private OnTutorialMessageClose tutorialCloseDelegate;

        public UITutorialWindow Small;
        public UITutorialWindow Medium;
        public UITutorialWindow Big;
        private UITutorialWindow CurrentWindow;
        public dfTextureSprite TextreSprite;

        private bool fadingIn;
        private bool fadingOut;

        /// <summary>
        /// Starts hidden at zero opacity so the first FadeIn rises from transparent.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            instance = this;
            Hide();
            Control.Opacity = 0;
        }

        private void OnDestroy()
        {
            instance = null;
        }

        /// <summary>
        /// Clamps a control so it stays inside the screen, treating RelativePosition as its centre:
        /// with width 200 and x 50, 50 - 100 is below 0, so x becomes 100. The position is written
        /// only when its rounded value changes.
        /// </summary>
        private void PositionChanged(dfControl control, Vector2 value)
        {
            var vector = control.RelativePosition;

            if (control.RelativePosition.x - control.Width / 2 < 0)
            {
                vector.x = control.Width / 2;
            }
            else if (control.RelativePosition.x + control.Width / 2 > control.GetManager().GetScreenSize().x)
            {
                vector.x = control.GetManager().GetScreenSize().x - control.Width / 2;
            }
            if (control.RelativePosition.y - control.Height / 2 < 0)
            {
                vector.y = control.Height / 2;
            }
            else if (control.RelativePosition.y + control.Height / 2 > control.GetManager().GetScreenSize().y)
            {
                vector.y = control.GetManager().GetScreenSize().y - control.Height / 2;
            }

            if (control.RelativePosition.RoundToInt() != vector.RoundToInt())
            {
                control.RelativePosition = vector;
            }
        }

        /// <summary>
        /// Must run after CurrentWindow is chosen. NoneButtons hides all three buttons, OneOkButton
        /// shows only OK, and any other type shows close and don't-show.
        /// </summary>
        private void SetupTypeLayout(DialogType type)
        {
            dialogType = type;
            switch (type)
            {
                case DialogType.NoneButtons:
                    CurrentWindow.closeBtn.Hide();
                    CurrentWindow.dontShowBtn.Hide();
                    CurrentWindow.okBtn.Hide();
                    break;
                case DialogType.OneOkButton:
                    CurrentWindow.closeBtn.Hide();
                    CurrentWindow.dontShowBtn.Hide();
                    CurrentWindow.okBtn.Show();
                    break;
                default:
                    CurrentWindow.closeBtn.Show();
                    CurrentWindow.dontShowBtn.Show();
                    CurrentWindow.okBtn.Hide();
                    break;
            }
        }

        /// <summary>
        /// Small is centred on position, Medium keeps its x and centres only y, and Big keeps its
        /// laid-out place. An unknown size throws after the previous window has already been
        /// hidden.
        /// </summary>
        public void ShowDialog(string text, Vector2 position, OnTutorialMessageClose closeDelegate, DialogSize size, DialogType type, bool backgroundColliderActive)
        {
            if (CurrentWindow != null)
            {
                CurrentWindow.Control.Hide();
            }
            switch (size)
            {
                case DialogSize.Small:
                    CurrentWindow = Small;
                    CurrentWindow.Control.RelativePosition = new Vector3(position.x - CurrentWindow.Control.Width / 2, position.y - CurrentWindow.Control.Height / 2);
                    CurrentWindow.Control.PerformLayout();
                    break;
                case DialogSize.Medium:
                    CurrentWindow = Medium;
                    CurrentWindow.Control.RelativePosition = new Vector3(CurrentWindow.Control.RelativePosition.x, position.y - CurrentWindow.Control.Height / 2);
                    CurrentWindow.Control.PerformLayout();
                    break;
                case DialogSize.Big:
                    CurrentWindow = Big;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("size");
            }
            if (backgroundColliderActive)
            {
                FullScreenBackground.Show();
            }
            else
            {
                FullScreenBackground.Hide();
            }
            CurrentWindow.textMessage.Text = text;
            tutorialCloseDelegate = closeDelegate;
            Show();
            CurrentWindow.Control.Show();
            SetupTypeLayout(type);
            Control.PerformLayout();
            StartCoroutine(FadeIn());
            // The dialog's own controls are appended only when the allowed list already has
            // entries, so they join a list that is already in use.
            if (dfInputManager.AllowedForEventControls.Count > 0)
            {
                dfInputManager.AllowedForEventControls.AddRange(Control.GetComponentsInChildren<dfControl>());
            }
        }

        /// <summary>
        /// Hides the current window along with the base element and the background, but leaves
        /// opacity as it is.
        /// </summary>
        public override void Hide()
        {
            if (CurrentWindow != null)
            {
                CurrentWindow.Control.Hide();
            }
            base.Hide();
            FullScreenBackground.Hide();
        }

        public void OnCloseClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            StartCoroutine(FadeOut(false));
        }

        public void OnCloseDontShow(dfControl control, dfMouseEventArgs mouseEvent)
        {
            StartCoroutine(FadeOut(true));
        }

        public virtual void CloseByKey()
        {
            StartCoroutine(FadeOut(false));
        }

        public virtual void CloseDontShowByKey()
        {
            StartCoroutine(FadeOut(true));
        }

        public void Update()
        {
        }

        /// <summary>
        /// A scene load hides the dialog without calling the close delegate.
        /// </summary>
        private void OnLevelWasLoaded()
        {
            Hide();
        }

        /// <summary>
        /// Marks the drag event as used so it goes no further.
        /// </summary>
        public void OnButtonDragStart(dfControl source, dfDragEventArgs args)
        {
            args.Use();
        }

        /// <summary>
        /// Adds 0.0666 per frame to both the dialog and background opacity; from 0 it takes 16
        /// frames, since 15 steps reach only 0.999. Setting fadingOut to false stops a running
        /// FadeOut before its delegate and Hide.
        /// </summary>
        private IEnumerator FadeIn()
        {
            fadingOut = false;
            fadingIn = true;
            while (Control.Opacity < 1 && fadingIn)
            {
                Control.Opacity += 0.0666f; 
                FullScreenBackgroundContainer.Opacity += 0.0666f;
                Control.PerformLayout();
                FullScreenBackgroundContainer.PerformLayout();
                yield return null;
            }
        }

        /// <summary>
        /// A FadeIn started meanwhile clears fadingOut, ending the loop without calling the
        /// delegate or hiding. The flag is checked again after the delegate because the delegate
        /// may open a new dialog, whose FadeIn clears it, and hiding then would hide the new
        /// message.
        /// </summary>
        private IEnumerator FadeOut(bool dontShow)
        {
            fadingOut = true;
            fadingIn = false;
            while (Control.Opacity > 0 && fadingOut)
            {
                Control.Opacity -= 0.0666f;
                FullScreenBackgroundContainer.Opacity -= 0.0666f;
                Control.PerformLayout();
                FullScreenBackgroundContainer.PerformLayout();
                yield return null;
            }

            if (fadingOut)
            {
                if (tutorialCloseDelegate != null)
                {
                    tutorialCloseDelegate(dontShow);
                }
                if (fadingOut)
                {
                    Hide();
                }
            }
        }

        public void SetVisibleFullScreenTexSprite(bool enabled)
        {
            TextreSprite.IsVisible = enabled;
        }
    }
}
