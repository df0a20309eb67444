/*
 * Each test gets a freshly reset engine and one UIDialog, taken from UIDialog.instance, with three
 * navigable buttons, a message label, a background and a preloader. Callbacks made by Press record
 * their name and whether the dialog was still visible when they ran. That lets a test tell whether
 * the dialog hid before calling back.
 */
using System.Collections.Generic;
using _GUI._Daikon.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules of the shared popup dialog (UIDialog).</summary>
    [Collection("Engine")]
    public class DialogTests
    {
        readonly UIDialog dialog;
        readonly List<string> pressed = new List<string>();

        public DialogTests()
        {
            Engine.Reset();
            Engine.BuildScene(() =>
            {
                var go = new GameObject("Dialog");
                go.AddComponent<dfPanel>();
                var d = go.AddComponent<UIDialog>();
                d.buttonLeft = Button(go, "ButtonLeft");
                d.buttonCenter = Button(go, "ButtonCenter");
                d.buttonRight = Button(go, "ButtonRight");
                // The right button starts red, so a later test can see a purchase dialog change it
                // and the next dialog restore it.
                d.buttonRight.BackgroundSprite = d.buttonRight.FocusSprite = "button-red";
                d.textMessage = Child<dfLabel>(go, "TextMessage");
                d.FullScreenBackground = Child<dfPanel>(go, "Background");
                d.preloader = new GameObject("Preloader");
            });
            dialog = UIDialog.instance;
        }

        static T Child<T>(GameObject parent, string name) where T : dfControl
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }

        static dfButton Button(GameObject parent, string name)
        {
            var button = Child<dfButton>(parent, name);
            button.gameObject.AddComponent<ControlNavigation>();
            return button;
        }

        /// <summary>
        /// The callback reads dialog.IsVisible at the moment it runs, which is what the first test
        /// checks.
        /// </summary>
        UIDialog.OnButtonClick Press(string name)
        {
            return () =>
            {
                pressed.Add(name + (dialog.IsVisible ? " while shown" : " after hiding"));
            };
        }

        [Fact]
        public void TheFirstCallbackGoesToTheLeftButtonAndTheSecondToTheRightAndTheDialogHidesFirst()
        {
            // A YES_NO dialog puts its two callbacks on the left and right buttons and leaves the
            // centre one hidden. Pressing right runs the second callback only after the dialog has
            // hidden.
            dialog.Show("Sure?", UIDialog.DialogType.YES_NO, new[] { Press("yes"), Press("no") });

            Assert.True(dialog.buttonLeft.IsVisible && dialog.buttonRight.IsVisible);
            Assert.False(dialog.buttonCenter.IsVisible);
            dialog.buttonRight.HostClick();

            Assert.Equal(new[] { "no after hiding" }, pressed);
            Assert.False(dialog.IsVisible);
        }

        [Fact]
        public void APurchaseDialogTurnsTheRightButtonGreenAndTheNextDialogBackRed()
        {
            // The callbacks are in the order no, yes here. The right button's sprite becomes
            // button-green for PURCHASE and goes back to button-red on the next YES_NO show.
            dialog.Show("Buy?", UIDialog.DialogType.PURCHASE, new[] { Press("no"), Press("yes") });
            Assert.Equal("button-green", dialog.buttonRight.BackgroundSprite);

            dialog.Show("Sure?", UIDialog.DialogType.YES_NO, new[] { Press("yes"), Press("no") });
            Assert.Equal("button-red", dialog.buttonRight.BackgroundSprite);
        }

        [Fact]
        public void ADialogShownWithoutOverlapIgnoresLaterShowsUntilHidden()
        {
            // The trailing arguments make later Show calls ignored while this dialog is visible:
            // the second message never replaces the first, but after Hide a new Show does.
            dialog.Show("first", UIDialog.DialogType.OK, new[] { Press("ok") }, null, false, true);
            dialog.Show("second", UIDialog.DialogType.OK, new[] { Press("other") });
            Assert.Equal("first", dialog.textMessage.Text);

            dialog.Hide();
            dialog.Show("third", UIDialog.DialogType.OK);
            Assert.Equal("third", dialog.textMessage.Text);
        }

        [Fact]
        public void OnlyDialogsWithAnAnswerButtonAreDisposable()
        {
            // A LOADING dialog has no answer button, so it is not disposable and it shows the
            // preloader. OK_SHOP has one, so it is disposable and the preloader is hidden.
            dialog.Show("wait", UIDialog.DialogType.LOADING);
            Assert.False(dialog.IsDisposable());
            Assert.True(dialog.preloader.activeSelf);

            dialog.Show("fine", UIDialog.DialogType.OK_SHOP);
            Assert.True(dialog.IsDisposable());
            Assert.False(dialog.preloader.activeSelf);
        }

        [Fact]
        public void DestroyingAnotherDialogKeepsTheLiveInstance()
        {
            var updaterDialog = dialog;
            GameObject common = null;
            // A second UIDialog is built beside the first, with no label or preloader. Destroying
            // the first must leave UIDialog.instance on the second instead of clearing it.
            Engine.BuildScene(() =>
            {
                common = new GameObject("CommonDialog");
                common.AddComponent<dfPanel>();
                var d = common.AddComponent<UIDialog>();
                d.buttonLeft = Button(common, "ButtonLeft");
                d.buttonCenter = Button(common, "ButtonCenter");
                d.buttonRight = Button(common, "ButtonRight");
            });

            Object.DestroyImmediate(updaterDialog.gameObject);

            Assert.Same(common.GetComponent<UIDialog>(), UIDialog.instance);
        }
    }
}
