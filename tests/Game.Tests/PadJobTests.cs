/*
 * Checks the gamepad by holding axes with "axis NAME value" commands and running frames.
 * PadJobTests runs the whole program, through GameRun or InProcessRun, and reads its screens and
 * saved GUI scale. FreeFlyCameraRuleTests builds a small scene in the engine and steps it
 * directly, checking the camera rig's response to the held axes.
 */
using Assets._Game.FreeFlyCamera;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The gamepad's jobs, from the program's start, with the pad fed by the host's axis command.</summary>
    public class PadJobTests
    {
        /// <summary>
        /// Logs Gerald in and picks the veteran button after the program's 30-second start.
        /// </summary>
        static readonly string[] LogIn = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1" };

        [Fact]
        public void APadConnectingShowsTheSettingsCalibrationHint()
        {
            // Screens are taken before and after the first axis command, so the hint must appear
            // only once the pad is seen.
            string output = GameRun.Play(GameRun.After(LogIn, "click NewsMenu/SettingsButton", "wait 1", "screen", "axis LEFTX 0", "wait 1", "screen"));

            // The marker opens each screen dump: screens[0] is the output before the first dump,
            // screens[1] the first screen and screens[2] the second.
            string[] screens = output.Split(new[] { "MenuLayout/MenuContainer dfPanel" }, System.StringSplitOptions.None);
            Assert.DoesNotContain("SettingsMenu/CalibrationPadHint", screens[1]);
            Assert.Contains("SettingsMenu/CalibrationPadHint dfSprite", screens[2]);
        }

        [Fact]
        public void WithAPadYInTheSettingsCalibratesTheGuiScaleAndAConfirmsItBackInTheSettings()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            // LEFTX 0 makes the pad known without moving anything; Y pressed for one frame in the
            // settings opens the calibration.
            run.Play("axis LEFTX 0", "wait 1", "click NewsMenu/SettingsButton", "wait 1", "axis BUTY 1", "frames 1", "axis BUTY 0", "wait 1");
            string calibrating = run.Play("screen");
            // Ten frames of stick up at 0.0025 each add 0.025, taking a scale of 1 to 1.025,
            // inside the asserted range; A confirms it.
            run.Play("axis LEFTY -1", "frames 10", "axis LEFTY 0", "axis BUTA 1", "frames 1", "axis BUTA 0", "wait 1");
            string back = run.Play("screen");

            Assert.Contains("CalibrationGUI/CalibrationContainer dfPanel", calibrating);
            Assert.DoesNotContain("SettingsMenu", calibrating);
            Assert.Contains("MainMenu/SettingsMenu dfPanel", back);
            Assert.DoesNotContain("CalibrationGUI", back);
            // The stick held up grows the scale by 0.0025 a frame.
            Assert.InRange(PlayerPrefs.GetFloat("GUIScale"), 1.02f, 1.03f);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void OnAnAndroidDeviceWithAPadTheUpdaterCalibratesBeforeTheMainScene()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            Application.RunOn(RuntimePlatform.Android);
            var run = new InProcessRun();
            // The pad is touched before the 30 seconds pass, so the calibration shows before the
            // login screen.
            string calibrating = run.Play("axis LEFTX 0", "wait 30", "screen");
            string main = run.Play("axis LEFTY -1", "frames 10", "axis LEFTY 0", "axis BUTA 1", "frames 1", "axis BUTA 0", "wait 10", "screen");

            Assert.Contains("CalibrationGUI/CalibrationContainer dfPanel", calibrating);
            Assert.Contains("Login/buttonOK dfButton", main);
            Assert.DoesNotContain("CalibrationGUI", main);
            Assert.InRange(PlayerPrefs.GetFloat("GUIScale"), 1.02f, 1.03f);
            Assert.DoesNotContain("Exception", run.Log);
        }
    }

    /// <summary>The free-fly camera's input chain: the sticks' dead zones, then scale, then smoothing; the triggers have no dead zone.</summary>
    [Collection("Engine")]
    public class FreeFlyCameraRuleTests
    {
        [Fact]
        public void TheSticksMoveTheCameraOnlyPastTheirDeadZoneScaledAndSmoothedAndTheTriggersLiftIt()
        {
            // Starts from an empty engine; the "Engine" collection keeps xUnit from running these
            // tests alongside others in it.
            Engine.Reset();
            GameObject rig = null, camera = null;
            Engine.BuildScene(() =>
            {
                var input = new GameObject("InputManager").AddComponent<InputManager>();
                input.mouseController = new GameObject("MouseController").AddComponent<MouseController>();
                input.touchController = new GameObject("TouchController").AddComponent<TouchController>();
                input.padController = new GameObject("PadController").AddComponent<PadController>();
                camera = new GameObject("Main Camera");
                camera.AddComponent<Camera>();
                camera.AddComponent<CameraController>();
                rig = new GameObject("FreeFlyCamera");
                rig.AddComponent<CameraFreeFlyController>();
            });
            // A zero axis makes the pad known without moving the rig.
            Frames("axis LEFTX 0");
            // Values inside the sticks' dead zones must leave x and rotation unchanged, while the
            // trigger, with no dead zone, still raises the rig.
            Frames("axis LEFTX 0.08", "axis LEFTY 0.05", "axis RIGHTX 0.1", "axis RT 0.05");

            Assert.Equal(0f, rig.transform.position.x);
            Assert.Equal(Quaternion.identity, rig.transform.rotation);
            Assert.True(rig.transform.position.y > 0f);

            // The target is 1 × 0.5 = 0.5; frame one closes a tenth of the gap, 0.05, and frame
            // two 0.05 + 0.1 × 0.45 = 0.095, so x is 0.05 + 0.095 = 0.145.
            Frames("axis LEFTX 1", "axis LEFTY 0", "axis RIGHTX 0", "axis RT 0");
            // Scaled by 0.5 and closing 3/30 of the gap a frame: 0.05, then 0.095.
            Assert.Equal(0.145f, rig.transform.position.x, 3);
            // The camera must follow the rig's position exactly.
            Assert.Equal(rig.transform.position, camera.transform.position);
        }

        /// <summary>Holds the axes, then runs two frames.</summary>
        static void Frames(params string[] axes)
        {
            foreach (string axis in axes)
                Host.Program.Run(axis, System.IO.TextWriter.Null);
            Engine.Step();
            Engine.Step();
        }
    }
}
