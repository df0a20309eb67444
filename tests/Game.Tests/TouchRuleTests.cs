using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The host's fingers as Input.touches reports them to the frames: a finger put down begins,
    /// stays stationary while it is not moved, has moved on a frame after it was moved, ends on the
    /// frame after it is lifted and is gone after that.
    /// </summary>
    [Collection("Engine")]
    public class TouchRuleTests
    {
        [Fact]
        public void AFingerBeginsStaysMovesEndsOnTheFrameAfterItIsLiftedAndIsThenGone()
        {
            Engine.Reset();

            Assert.Equal(new[] { "3 Began 100,200", "3 Stationary 100,200", "3 Moved 110,200", "3 Stationary 110,200", "3 Ended 110,200", "" },
                new[] { Frame("touchdown 3 100 200"), Frame(), Frame("touchdown 3 110 200"), Frame(), Frame("touchup 3"), Frame() });
        }

        /// <summary>Runs the host's commands, then a frame; the touches that frame sees.</summary>
        static string Frame(params string[] commands)
        {
            foreach (string command in commands)
                Host.Program.Run(command, TextWriter.Null);
            string seen = string.Join(" | ", Input.touches.Select(t => t.fingerId + " " + t.phase + " " + t.position.x + "," + t.position.y));
            Engine.Step();
            return seen;
        }
    }
}
