/*
 * Exercises the World end to end through its key bits and ticks, then checks drawn pixels,
 * particle positions, gravity, moss counts and amounts, the guide flag and the camera. Each test
 * builds its own World, either fresh or after Landed's 1500 settling ticks, so no state passes
 * between tests. Press is the one way keys reach the world: it holds bits on world.Input.Input for
 * a given number of ticks, clears them, and runs one more tick so the release is seen before the
 * test asserts.
 */
using System.Drawing;
using System.Linq;
using Xunit;

namespace Moss.Tests
{
    /// <summary>
    /// One test a job, driven as NorsaRenForm drives the world: key bits set and cleared on
    /// world.Input.Input, time given by world.Tick.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Runs world.Tick once per count; zero or a negative count runs nothing.
        /// </summary>
        private static void Tick(World world, int ticks)
        {
            for (var i = 0; i < ticks; i++)
            {
                world.Tick();
            }
        }

        /// <summary>
        /// Costs ticks + 1 world ticks in all; for example, Press(world, Buttons.Fission, 5) gives
        /// five ticks with Fission set and a sixth with it cleared.
        /// </summary>
        private static void Press(World world, Buttons keys, int ticks)
        {
            world.Input.Input |= keys;
            Tick(world, ticks);
            // Clears only the pressed bits, so any other bits already set on Input stay held.
            world.Input.Input &= ~keys;
            // This extra tick is the one in which the release is processed, so asserts made after
            // Press already see its effect.
            world.Tick();
        }

        /// <summary>
        /// MossFallsAndLandsOnTheFloor asserts that 1500 ticks with no keys leave the first moss
        /// landed, so tests that need a resting moss start from here.
        /// </summary>
        private static World Landed()
        {
            var world = new World();
            Tick(world, 1500);
            return world;
        }

        [Fact]
        public void DrawShowsFieldMossAndFace()
        {
            var world = Landed();
            using (var bitmap = new Bitmap(640, 480))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.SetClip(new Rectangle(0, 0, 640, 480));
                world.Draw(g);
                // Reads every pixel row by row; index i maps to x = i % 640 and y = i / 640, so i
                // = 641 is pixel (1, 1).
                var pixels = Enumerable.Range(0, 640 * 480).Select(i => bitmap.GetPixel(i % 640, i / 640)).ToList();
                Assert.Contains(pixels, c => c.ToArgb() == Color.LightGreen.ToArgb());
                Assert.Contains(pixels, c => c.ToArgb() == Color.Pink.ToArgb());
                // Counts a pixel as near black when its three channels sum to less than 60.
                Assert.Contains(pixels, c => c.R + c.G + c.B < 60);
            }
        }

        [Fact]
        public void MossFallsAndLandsOnTheFloor()
        {
            var moss = Landed().Mosses[0];
            Assert.True(moss.Landing);
            // The field spans 64 to 576 across and 64 to 416 down, a 64-pixel margin inside 640 by
            // 480.
            Assert.All(moss.Particles, p => Assert.InRange(p.Point.X, 64, 576));
            Assert.All(moss.Particles, p => Assert.InRange(p.Point.Y, 64, 416));
            // At least one particle must rest exactly on the floor line at y = 416.
            Assert.Equal(416, moss.Particles.Max(p => p.Point.Y));
        }

        [Fact]
        public void ArrowsTiltGravity()
        {
            var world = new World();
            Press(world, Buttons.Left, 30);
            Assert.True(world.Gravity.X < 0);
            // Right is held twice as long as Left was, and the sign of Gravity.X must end up
            // positive.
            Press(world, Buttons.Right, 60);
            Assert.True(world.Gravity.X > 0);
        }

        [Fact]
        public void BothArrowsReleasedFlipALandedMoss()
        {
            var world = Landed();
            Press(world, Buttons.Left, 20);
            // Y grows downward (the floor is the largest Y), so a Y velocity below -1 means an
            // upward jump; Left alone must not give one, Flip must.
            Assert.True(world.Mosses[0].Velocity.Y > -1);
            world = Landed();
            Press(world, Buttons.Flip, 20);
            Assert.True(world.Mosses[0].Velocity.Y < -1);
        }

        [Fact]
        public void ShortSpaceSplitsTheMoss()
        {
            var world = new World();
            // A fresh World has total amount 10, so five held ticks of Fission split it into 10
            // mosses of amount 1.
            Press(world, Buttons.Fission, 5);
            Assert.Equal(10, world.Mosses.Count);
            Assert.All(world.Mosses.Items, m => Assert.Equal(1, m.Amount));
        }

        [Fact]
        public void LongSpaceFusesAllMosses()
        {
            var world = new World();
            Press(world, Buttons.Fission, 5);
            // Holding Fission for 50 ticks fuses all 10 back into one moss and keeps the total
            // amount at 10.
            Press(world, Buttons.Fission, 50);
            Assert.Equal(1, world.Mosses.Count);
            Assert.Equal(10, world.Mosses.Amount);
        }

        [Fact]
        public void EnterTogglesTheGuide()
        {
            var world = new World();
            // The guide starts visible, so the first press hides it.
            Press(world, Buttons.Guide, 1);
            Assert.False(world.GuideVisible);
            Press(world, Buttons.Guide, 1);
            Assert.True(world.GuideVisible);
        }

        [Fact]
        public void XAddsUpToTwenty()
        {
            var world = new World();
            // One Add press makes a second moss and raises the total from 10 to 11.
            Press(world, Buttons.Add, 1);
            Assert.Equal(2, world.Mosses.Count);
            Assert.Equal(11, world.Mosses.Amount);
            for (var i = 0; i < 10; i++)
            {
                // Ten more presses would reach 21, but the total is capped at 20.
                Press(world, Buttons.Add, 1);
            }
            Assert.Equal(20, world.Mosses.Amount);
        }

        [Fact]
        public void ZTakesFromTheLargestDownToOne()
        {
            var world = new World();
            Press(world, Buttons.Add, 1);
            // Remove takes from the largest moss: 10 and 1 become 9 and 1.
            Press(world, Buttons.Remove, 1);
            Assert.Equal(new[] { 9, 1 }, world.Mosses.Items.Select(m => m.Amount));
            for (var i = 0; i < 10; i++)
            {
                // Eight presses bring 9 down to 1; the last two find every moss at 1 and change
                // nothing.
                Press(world, Buttons.Remove, 1);
            }
            Assert.Equal(new[] { 1, 1 }, world.Mosses.Items.Select(m => m.Amount));
        }

        [Fact]
        public void CameraBringsTheMossesToTheMiddle()
        {
            var world = Landed();
            var camera = new Camera(world);
            // Takes the particles' center in world coordinates before the camera moves.
            var center = new PointF[] { world.Mosses.ComputeCenterOfParticles() };
            for (var i = 0; i < 1000; i++)
            {
                camera.Tick();
            }
            camera.Matrix.TransformPoints(center);
            // After 1000 camera ticks that center lands within 2 pixels of the middle of a 640 by
            // 480 view, (320, 240).
            Assert.InRange(center[0].X, 318, 322);
            Assert.InRange(center[0].Y, 238, 242);
        }
    }
}
