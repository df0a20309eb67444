/*
 * Each test builds one art component with Art, which runs the field setter inside
 * Engine.BuildScene so the values are in place before the component wakes. It then moves time
 * forward with Run and checks transform, material or active values. Engine.Reset in the
 * constructor gives each test fresh engine state. The Engine collection keeps these tests from
 * running in parallel, since the engine and Time.timeScale are shared static state.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the components that only art carries compute over time, each on a plain object run by
    /// the engine stand-in's frames: a rotator that stops, a fade, a colour over a lifetime, a
    /// scale that grows, objects shown after a delay.
    /// </summary>
    [Collection("Engine")]
    public class ArtComponentRuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public ArtComponentRuleTests()
        {
            Engine.Reset();
        }

        /// <summary>The component on a blank model, its fields set as the editor sets them before Awake.</summary>
        static T Art<T>(Action<T> set) where T : Component
        {
            // art is filled in by the builder passed to BuildScene and is read only after that
            // call returns.
            T art = null;
            Engine.BuildScene(() =>
            {
                var go = new GameObject(typeof(T).Name);
                // A renderer with its own material gives the fade and colour components a material
                // to write, and the tests read it back through renderer.material.
                go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
                art = go.AddComponent<T>();
                set(art);
            });
            return art;
        }

        static void Run(float seconds)
        {
            // The frame count is seconds divided by the fixed frame time, rounded, so time moves
            // in whole frames and may differ from seconds by up to half a frame.
            for (int i = 0; i < (int)Math.Round(seconds / Engine.FrameTime); i++)
                Engine.Step();
        }

        [Fact]
        public void ARotatorTurnsBySpeedTimesTimeThenSnapsBackAndStopsOnceItsTimeIsUp()
        {
            // Y works as degrees per second: after half a second the angle is 90 × 0.5 = 45. After
            // 1.2 seconds in all, past the timeTo of 1, the rotation is back to identity and the
            // component has disabled itself.
            var rotator = Art<Axis_rotation_disabled_in_time>(r => { r.Y = 90f; r.timeTo = 1f; });

            Run(0.5f);
            Assert.Equal(45f, rotator.transform.localRotation.eulerAngles.y, 1);
            Run(0.7f);
            Assert.Equal(Quaternion.identity, rotator.transform.localRotation);
            Assert.False(rotator.enabled);
        }

        [Fact]
        public void AFadeFollowsASineOfTimeAndOnlyTheUnscaledOneGoesOnWhileTimeStands()
        {
            Animated_alpha scaled = Art<Animated_alpha>(a => { a.value_flux = 0.5f; a.valueoffset = 0.5f; });
            Animated_alpha unscaled = Art<Animated_alpha>(a => { a.value_flux = 0.5f; a.valueoffset = 0.5f; a.timescaleIndependant = true; });

            Run(1.5f);
            // The alpha is valueoffset minus value_flux times the sine of elapsed time: 0.5 −
            // 0.5·sin(1.5) ≈ 0.001, checked to three decimals.
            Assert.Equal(0.5f - 0.5f * Mathf.Sin(1.5f), scaled.renderer.material.color.a, 3);
            // With timeScale at zero, the scaled fade keeps its 1.5-second value while the
            // unscaled one goes on to 3 seconds.
            Time.timeScale = 0f;
            Run(1.5f);
            Assert.Equal(0.5f - 0.5f * Mathf.Sin(1.5f), scaled.renderer.material.color.a, 3);
            Assert.Equal(0.5f - 0.5f * Mathf.Sin(3f), unscaled.renderer.material.color.a, 3);
        }

        [Fact]
        public void AColourOverALifetimeStartsAfterItsDelayStepsAtItsIntervalAndStopsShortOfTheEnd()
        {
            // Red at time 0 and blue at time 1, so the blue channel follows the fraction of the
            // lifetime.
            var keys = new[] { new ColorCurves.ColorKey { time = 0f, color = Color.red }, new ColorCurves.ColorKey { time = 1f, color = Color.blue } };
            var fade = Art<MaterialUpdateColorOverLifeTime>(m =>
            {
                m.startTime = 0.5f;
                m.updateInterval = 0.25f;
                m.colorOverLifeTime = new ColorCurves { keys = keys };
            });
            Material material = fade.renderer.material;
            Color untouched = material.color;

            // Before the startTime of 0.5 the material keeps its own colour; by 0.6 seconds the
            // first update has written the red key.
            Run(0.4f);
            Assert.Equal(untouched, material.GetColor("_Color"));
            Run(0.2f);
            Assert.Equal(Color.red, material.GetColor("_Color"));
            // At 0.9 seconds the lifetime is 0.4, but updates come only every 0.25, so the blue
            // written last lies in the 0.2 to 0.3 range.
            Run(0.3f);
            Assert.InRange(material.GetColor("_Color").b, 0.2f, 0.3f);
            // Long after the lifetime's end, blue stays between 0.7 and 0.9, so updates stop
            // before the blue key is reached.
            Run(2f);
            Assert.InRange(material.GetColor("_Color").b, 0.7f, 0.9f);
        }

        [Fact]
        public void AScaleGrowsEachFrameForItsTimeAndStartsAgainFromOneWhenEnabledAgain()
        {
            // Each frame adds scalePerFrame while time lasts. A scale of 2.5 after one second is 1
            // + 15 × 0.1, so growth stops after the 0.51 seconds instead of going on for the full
            // second.
            var grow = Art<ScaleOverTimeAlt>(s => { s.scalePerFrame = 0.1f; s.time = 0.51f; });

            Run(1f);
            Assert.Equal(2.5f, grow.transform.localScale.x, 3);
            // Disabling and enabling the object resets the scale to one. 0.2 seconds later it is 1
            // + 6 × 0.1 = 1.6.
            grow.gameObject.SetActive(false);
            grow.gameObject.SetActive(true);
            Assert.Equal(Vector3.one, grow.transform.localScale);
            Run(0.2f);
            Assert.Equal(1.6f, grow.transform.localScale.y, 3);
        }

        [Fact]
        public void ObjectsAreShownOnceTheirTimeHasPassedAndHiddenAgainWhenTheTimerIsEnabledAgain()
        {
            Transform first = null, second = null;
            var timer = Art<Enable_object_in_time>(e =>
            {
                first = new GameObject("First").transform;
                second = new GameObject("Second").transform;
                e.prefab1 = first;
                e.prefab2 = second;
                e.timeToActive = 0.5f;
            });

            // Neither object is active before timeToActive of 0.5 has passed; both are active
            // after it.
            Run(0.4f);
            Assert.False(first.gameObject.activeSelf || second.gameObject.activeSelf);
            Run(0.2f);
            Assert.True(first.gameObject.activeSelf && second.gameObject.activeSelf);
            // Re-enabling the timer hides both objects at once, with no frame stepped in between.
            timer.enabled = false;
            timer.enabled = true;
            Assert.False(first.gameObject.activeSelf || second.gameObject.activeSelf);
        }
    }
}
