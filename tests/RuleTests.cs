/*
 * Pins down the rules the jobs rest on: InputControl edges and held-tick charges, Spring forces,
 * Sphere touching, which springs Bodies.ApproachedSprings pairs, how World.Collide handles the
 * walls, Dot.Lerp weighting and camera shake decay. Each test builds these objects directly
 * instead of going through world ticks and key presses, so a failure points at one rule.
 */
using System.Linq;
using Xunit;

namespace Moss.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void InputEdgesLastOneTickAndChargesAreReportedOnRelease()
        {
            var input = new InputControl();
            // -1 marks a callback that has not fired yet.
            int flip = -1, fission = -1;
            input.OnFlipUp += c => flip = c;
            input.OnFissionUp += c => fission = c;
            var keys = Buttons.Flip | Buttons.Fission;

            input.Input = keys;
            input.Tick();
            // Down holds newly pressed bits only on the tick they first appear.
            Assert.Equal(keys, input.Down);
            input.Tick();
            // Still held on the second tick, yet Down is empty and no release has been reported.
            Assert.Equal((Buttons)0, input.Down);
            Assert.Equal(-1, flip);
            input.Input = 0;
            input.Tick();
            Assert.Equal(keys, input.Up);
            // Each release reports the number of ticks the key was held: two here.
            Assert.Equal(new[] { 2, 2 }, new[] { flip, fission });
            input.Tick();
            Assert.Equal((Buttons)0, input.Up);

            input.Input = keys;
            input.Tick();
            input.Input = 0;
            input.Tick();
            // Held for a single tick, so both callbacks now report 1.
            Assert.Equal(new[] { 1, 1 }, new[] { flip, fission });
        }

        [Fact]
        public void SpringPullsStretchedPushesCompressedAndIgnoresOneSpot()
        {
            // Left particle at the origin, right particle at x = 120, 80 and 0; a null owner is
            // accepted.
            var springs = new[] { 120f, 80f, 0f }.Select(x => new Spring(null, new Particle(), new Particle { Point = new Dot(x, 0) })).ToList();
            springs.ForEach(s => s.Tick());
            // Stretched to 120 the ends are pulled together by 10 each, compressed to 80 they are
            // pushed apart by 10, and coincident points get no force.
            Assert.Equal(new[] { 10f, -10f, 0f }, springs.Select(s => s.l.Accelaration.X));
            Assert.Equal(new[] { -10f, 10f, 0f }, springs.Select(s => s.r.Accelaration.X));
        }

        [Fact]
        public void TouchingSpheresIntersect()
        {
            var l = new Sphere { Center = new Dot(0, 0), Radius = 4 };
            // Centers 10 apart with radii 4 + 6 = 10 count as intersecting; 4 + 5 = 9 do not.
            Assert.True(Sphere.Intersect(l, new Sphere { Center = new Dot(10, 0), Radius = 6 }));
            Assert.False(Sphere.Intersect(l, new Sphere { Center = new Dot(10, 0), Radius = 5 }));
        }

        [Fact]
        public void OnlySpringsOfDifferentMossesPair()
        {
            var world = new World();
            Moss a = new Moss(world, 1), b = new Moss(world, 1);
            Particle p = new Particle(), q = new Particle { Point = new Dot(10, 0) };
            var springs = new[] { new Spring(a, p, q), new Spring(a, p, q), new Spring(b, p, q) };
            // Two springs of a and one of b give two pairs, each a-b; the a-a pair is left out.
            var pairs = new Bodies().ApproachedSprings(springs).ToList();
            Assert.Equal(2, pairs.Count);
            Assert.All(pairs, pair => Assert.NotSame(pair.l.Owner, pair.r.Owner));
        }

        [Fact]
        public void CollideClampsReversesCutsAndLands()
        {
            var world = new World();
            var inside = new Particle { Point = new Dot(100, 100), Velocity = new Dot(0, 5) };
            var below = new Particle { Point = new Dot(100, 500), Velocity = new Dot(0, 5) };
            var left = new Particle { Point = new Dot(10, 100), Velocity = new Dot(-5, 0) };
            // A point inside the 64 to 416 box keeps its place and does not land.
            world.Collide(inside);
            world.Collide(below);
            world.Collide(left);
            Assert.False(inside.Landing);
            Assert.Equal(new Dot(100, 100), inside.Point);
            Assert.True(below.Landing && left.Landing);
            // Clamped to the floor at 416, and Y velocity 5 becomes -1: reversed and cut to a
            // fifth.
            Assert.Equal(new Dot(100, 416), below.Point);
            Assert.Equal(-1, below.Velocity.Y, 4);
            // Clamped to the left wall at 64, and X velocity -5 becomes 1.
            Assert.Equal(new Dot(64, 100), left.Point);
            Assert.Equal(1, left.Velocity.X, 4);
        }

        [Fact]
        public void LerpKeepsTheFirstArgumentByT()
        {
            // t weights the first argument: 10 * 0.8 + 0 * 0.2 = 8.
            Assert.Equal(8f, Dot.Lerp(10f, 0f, 0.8f), 4);
        }

        [Fact]
        public void CameraShakeFadesByAFifthEachTick()
        {
            var world = new World();
            Camera still = new Camera(world), shaken = new Camera(world);
            shaken.AddQuake(new Dot(100, 0));
            still.Tick();
            shaken.Tick();
            // A quake of 100 on X moves the offset by about -80 after one tick, measured against
            // an unshaken camera ticked the same.
            Assert.InRange(shaken.Matrix.OffsetX - still.Matrix.OffsetX, -81, -79);
        }
    }
}
