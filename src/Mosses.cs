/*
 * Holds the live mosses and applies group operations to them: splitting, growing, shrinking,
 * pulling together and merging. Totals and the largest moss are found by linear scans. The
 * particle and spring views are lazy iterators over the current list, so they reflect changes made
 * before they are read. Items exposes the list itself, not a copy.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Moss
{
    public class Mosses
    {
        private readonly World world;

        public Mosses(World world)
        {
            this.world = world;
        }

        public int Amount
        {
            get
            {
                var total = 0;
                for (var i = 0; i < mosses.Count; i++)
                {
                    total += mosses[i].Amount;
                }
                return total;
            }
        }

        public void Draw(Graphics g)
        {
            for (var i = 0; i < mosses.Count; i++)
            {
                mosses[i].Draw(g);
            }
        }
        private readonly List<Moss> mosses = new List<Moss>(32);

        public List<Moss> Items { get { return mosses; } }

        public Moss this[int index] { get { return mosses[index]; } }
        public int Count { get { return mosses.Count; } }

        public void Add(Moss item)
        {
            mosses.Add(item);
        }
        public void AddRange(IEnumerable<Moss> items)
        {
            mosses.AddRange(items);
        }

        public void RemoveAt(int index)
        {
            mosses.RemoveAt(index);
        }


        /// <summary>
        /// Returns null for an empty list. On a tie the earliest moss wins, because only a strictly
        /// larger Amount replaces it.
        /// </summary>
        public Moss FindLargestMoss()
        {
            var max = int.MinValue;
            Moss largest = null;
            for (var i = 0; i < mosses.Count; i++)
            {
                if (mosses[i].Amount > max)
                {
                    max = mosses[i].Amount;
                    largest = mosses[i];
                }
            }
            return largest;
        }

        private IEnumerable<Particle> Particles
        {
            get
            {
                for (var i = 0; i < mosses.Count; i++)
                {
                    foreach (var particle in mosses[i].Particles)
                    {
                        yield return particle;
                    }
                }
            }
        }
        /// <summary>
        /// Averages every particle rather than every moss, so a moss with more particles, such as a
        /// fused one, weighs more.
        /// </summary>
        public Dot ComputeCenterOfParticles()
        {
            var center = Dot.Empty;
            var count = 0;
            foreach (var p in Particles)
            {
                center.Add(p.Point);
                count++;
            }
            center.Scale(1f / count);
            return center;
        }
        /// <summary>
        /// Squared distances rank the same as distances without taking a square root; returns null
        /// when there are no particles.
        /// </summary>
        public Particle FindFarestParticle(Dot center)
        {
            Particle farest = null;
            var max = float.MinValue;
            foreach (var p in Particles)
            {
                var sqDist = Dot.SquareDistance(p.Point, center);
                if (sqDist > max)
                {
                    max = sqDist;
                    farest = p;
                }
            }
            return farest;
        }

        /// <summary>
        /// Each moss with Amount above 1 is replaced by that many amount-1 children at its center,
        /// each nudged by a random velocity in [-4, 4) per axis. Children are appended past count,
        /// and both i and count step back after the removal, so the next original moss is visited
        /// and no child is split. Example: [A(3), B(1)] becomes [B, a, a, a].
        /// </summary>
        public void Fission(System.Random r)
        {
            var count = mosses.Count;
            for (var i = 0; i < count; i++)
            {
                var moss = mosses[i];
                if (moss.Amount > 1)
                {
                    for (var j = 0; j < moss.Amount; j++)
                    {
                        var child = new Moss(moss);
                        child.AddVelocity(new Dot((float)r.NextDouble() * 8 - 4, (float)r.NextDouble() * 8 - 4));
                        mosses.Add(child);
                    }
                    mosses.RemoveAt(i--);
                    count--;
                }
            }
        }
        /// <summary>
        /// Shrinks the largest moss by one, but never below 1.
        /// </summary>
        public void Decrement()
        {
            var largest = FindLargestMoss();
            if (largest != null && largest.Amount > 1)
            {
                largest.Amount -= 1;
            }
        }
        /// <summary>
        /// Places the new amount-1 moss at the largest moss's center and velocity, or around the
        /// origin when there are none.
        /// </summary>
        public void Increment()
        {
            var neo = new Moss(world, 1);
            var largest = FindLargestMoss();
            if (largest != null)
            {
                neo.Center = largest.Center;
                neo.Velocity = largest.Velocity;
            }
            mosses.Add(neo);
        }

        /// <summary>
        /// Gives each moss a unit-length pull toward the mean of all moss centers. A moss already
        /// at that mean gets none, which avoids dividing by zero.
        /// </summary>
        public void Gather()
        {
            var allCenter = Dot.Empty;
            for (var i = 0; i < mosses.Count; i++)
            {
                allCenter.Add(mosses[i].Center);
            }
            allCenter.Scale(1f / mosses.Count);
            for (var i = 0; i < mosses.Count; i++)
            {
                var gather = allCenter - mosses[i].Center;
                var d = gather.Length;
                if (d > 0)
                {
                    gather.Scale(1f / d);
                    mosses[i].AddAccelaration(gather);
                }
            }
        }

        public IEnumerable<Spring> EdgeSprings
        {
            get
            {
                for (var i = 0; i < mosses.Count; i++)
                {
                    var es = mosses[i].EdgeSprings;
                    for (var j = 0; j < es.Length; j++)
                        yield return es[j];
                }
            }
        }

        /// <summary>
        /// Creates a moss of the given amount at the mean center and velocity of the list. It is
        /// not added to the collection, and the inputs are not removed.
        /// </summary>
        public Moss Fuse(List<Moss> list, int amount)
        {
            var center = Dot.Empty;
            var velocity = Dot.Empty;
            foreach (var m in list)
            {
                var c = m.Center;
                var v = m.Velocity;
                center.X += c.X;
                center.Y += c.Y;
                velocity.X += v.X;
                velocity.Y += v.Y;
            }
            var invCount = 1f / list.Count;
            center.Scale(invCount);
            velocity.Scale(invCount);

            var fused = new Moss(world, amount);
            fused.Center = center;
            fused.Velocity = velocity;
            return fused;
        }
    }
}
