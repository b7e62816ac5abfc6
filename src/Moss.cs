/*
 * Simulates each blob as a ring of particles joined by edge springs between neighbours and beam
 * springs across the ring, and draws it as a smoothed closed curve with a face. Construction
 * builds the particles, then the center particle, then edge and beam springs; Amount can only be
 * set once beams exist. Tick steps the springs, then the particles with world collision, caches
 * positions for Draw, rebuilds the face matrix and advances the face.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Moss
{
    [Flags]
    public enum Buttons : int
    {
        Left = 1 << 0,  // ←
        Right = 1 << 1, // →
        /// <summary>
        /// Flip is not its own bit but the value 3, so it reads as set only when Left and Right are
        /// both set.
        /// </summary>
        Flip = Left | Right, // ←→

        Fission = 1 << 2, // ↑
        Fusion = 1 << 3, // ↓

        Guide = 1 << 4, // 左
        Help = 1 << 5, // 右

        Add = 1 << 6, // 左←
        Remove = 1 << 7 // 右→
    }

    public class Moss
    {
        private World world;
        public Particle[] Particles { get { return particles; } }
        private PointF[] points = new PointF[3];

        private Particle[] particles = new Particle[3];
        [Obsolete]
        private Particle centerParticle = new Particle();

        private Spring[] edges;
        private Spring[] beams;
        private Random r;

        private Matrix matrix = new Matrix();
        public Matrix Matrix { get { return matrix; } }

        public bool Mark;


        public Spring[] EdgeSprings { get { return edges; } }


        private MossFace face;


        /// <summary>
        /// The getter is the plain mean of particle velocities; the setter adds the same difference
        /// to every particle, so motion relative to the mean is kept.
        /// </summary>
        public Dot Velocity
        {
            get
            {
                Dot m = Dot.Empty;
                for (int c = 0; c < particles.Length; c++)
                {
                    m.X += particles[c].Velocity.X;
                    m.Y += particles[c].Velocity.Y;
                }
                m.Scale(1 / (float)particles.Length);
                return m;
            }
            set
            {
                var z = value - Velocity;
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Velocity.Add(z);
                }
            }
        }
        /// <summary>
        /// The getter is the unweighted mean of particle positions; the setter moves every particle
        /// by the same offset, keeping the shape.
        /// </summary>
        public Dot Center
        {
            get
            {
                Dot center = new Dot();
                for (int i = 0; i < particles.Length; i += 1)
                {
                    center.X += particles[i].Point.X;
                    center.Y += particles[i].Point.Y;
                }
                float rate = 1 / (float)particles.Length;
                center.X *= rate;
                center.Y *= rate;
                return center;
            }
            set
            {
                var z = value - Center;
                for (int i = 0; i < particles.Length; i += 1)
                {
                    particles[i].Point.X += z.X;
                    particles[i].Point.Y += z.Y;
                }
            }
        }
        public void AddVelocity(Dot v)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Velocity.Add(v);
            }
        }

        private float tension;


        public int Amount
        {
            get { return amount; }
            set
            {
                amount = value;
                // Resizing resets the rest lengths of every spring; UpdateBeamLength reads beams,
                // so this works only after construction.
                UpdateSpringLength(ComputeDefaultEdgeLength());
            }
        }
        private int amount = 1;

        public bool Landing { get { return landing; } }
        private bool landing;

        private Moss()
        {
            face = new MossFace(this);
        }

        /// <summary>
        /// Merges the owners of the two springs into one moss with the summed Amount, reusing their
        /// particle objects. Each owner's ring is rotated so the particle found at its spring's r
        /// comes first: with 8 particles and start1 = 3, the new ring holds m1's 3..7, 0..2, then
        /// m2's run from start2.
        /// </summary>
        public static Moss Fuse(World world, Spring l, Spring r)
        {
            var moss = new Moss();
            moss.world = world;

            moss.r = new Random();

            var m1 = l.Owner;
            var m2 = r.Owner;
            moss.amount = m1.Amount + m2.Amount;

            var start1 = Array.IndexOf(m1.particles, l.r);
            var start2 = Array.IndexOf(m2.particles, r.r);

            moss.particles = new Particle[m1.particles.Length + m2.particles.Length];
            moss.points = new PointF[moss.particles.Length];

            var idx = 0;
            {
                var count = m1.particles.Length;
                for (int i = 0; i < count; i++)
                {
                    moss.particles[idx++] = m1.particles[(i + start1) % count];
                }
            }
            {
                var count = m2.particles.Length;
                for (int i = 0; i < count; i++)
                {
                    moss.particles[idx++] = m2.particles[(i + start2) % count];
                }
            }

            moss.MakeCenterParticle();

            var len = moss.ComputeDefaultEdgeLength();
            moss.MakeEdgeSprings(len);
            moss.MakeBeamSprings();

            return moss;
        }
        private void MakeDefaultParticles(int count)
        {
            particles = new Particle[count];
            points = new PointF[count];
            if (count > 0)
            {
                // For 8 particles this gives 4 / (2·√11 + 1) ≈ 0.524, the curve tension that Draw
                // uses.
                tension = 4f / ((float)Math.Sqrt(count * 2 - 5) * 2 + 1);
            }
            else
            {
                tension = 1;
            }
            for (var i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
            }
            var len = ComputeDefaultEdgeLength();
            MakeEdgeSprings(len);

            var angle = (2 * Math.PI) / particles.Length;
            // Particles are spread evenly on a circle whose radius is the edge rest length, with
            // index 0 at (0, len).
            for (int i = 0; i < particles.Length; i++)
            {
                var u = i * angle;
                particles[i].Point = new Dot((float)Math.Sin(u) * len, (float)Math.Cos(u) * len);
            }
        }
        private void MakeCenterParticle()
        {
            centerParticle.Point = Center;
            centerParticle.Velocity = Velocity;
        }
        private void MakeEdgeSprings(float defaultLength)
        {
            edges = new Spring[particles.Length];
            for (int i = 0; i < edges.Length; i++)
            {
                // Edge i joins particle i to i + 1, wrapping the last back to 0.
                edges[i] = new Spring(this, particles[i], particles[(i + 1) % particles.Length]);
            }
            UpdateEdgeLength(defaultLength);
        }
        private static Dot ComputeDefaultParticle(int index, int particles, float radius)
        {
            var angle = (2 * Math.PI) / particles;
            var u = index * angle;
            return new Dot((float)Math.Sin(u) * radius, (float)Math.Cos(u) * radius);
        }

        private void UpdateSpringLength(float defaultEdgeLength)
        {
            UpdateEdgeLength(defaultEdgeLength);
            UpdateBeamLength();
        }
        private void UpdateEdgeLength(float defaultEdgeLength)
        {
            for (int i = 0; i < edges.Length; i++)
            {
                edges[i].DefaultLength = defaultEdgeLength;
            }
        }
        /// <summary>
        /// The rest length is the distance between particles 0 and half placed on a circle of
        /// radius l. For 8 particles they sit at (0, l) and (0, -l), so d = 2l.
        /// </summary>
        private void UpdateBeamLength()
        {
            var half = beams.Length / 2;
            var l = ComputeDefaultBeamLength();
            var s = ComputeDefaultParticle(0, particles.Length, l);
            var t = ComputeDefaultParticle(half, particles.Length, l);
            var d = Dot.Distance(s, t);

            for (int i = 0; i < beams.Length; i++)
            {
                beams[i].DefaultLength = d;
            }
        }
        /// <summary>
        /// Beam i joins particle i to the one half the ring away, so with an even count each
        /// opposite pair is joined twice. UpdateBeamLength reads beams.Length, so it must run after
        /// the array is filled.
        /// </summary>
        private void MakeBeamSprings()
        {
            beams = new Spring[particles.Length];
            var half = beams.Length / 2;
            for (int i = 0; i < beams.Length; i++)
            {
                beams[i] = new Spring(this, particles[i], particles[(i + half) % particles.Length]);
            }
            UpdateBeamLength();
        }

        /// <summary>
        /// The edge rest length is the circumference of a circle of radius
        /// ComputeDefaultBeamLength, split evenly among the particles.
        /// </summary>
        private float ComputeDefaultEdgeLength()
        {
            return 2 * (float)Math.PI * ComputeDefaultBeamLength() / particles.Length;
        }
        /// <summary>
        /// The radius grows with the cube root of amount. Amount 1 gives about 28.8, and so an edge
        /// of about 22.6 with 8 particles; amount 8 doubles the radius.
        /// </summary>
        private float ComputeDefaultBeamLength()
        {
            const int initialAmount = 1000*100;
            float volume = initialAmount * amount;
            return (float)Math.Pow(volume * 0.238732414637843, 1.0 / 3);
        }

        /// <summary>
        /// The new moss gets the source's center and velocity but keeps the field default amount of
        /// 1. Center and Velocity are set before the center particle copies them.
        /// </summary>
        public Moss(Moss moss)
            : this()
        {
            this.world = moss.world;

            r = new Random();

            MakeDefaultParticles(8);
            Center = moss.Center;
            Velocity = moss.Velocity;

            MakeCenterParticle();

            MakeBeamSprings();
        }
        public Moss(World world, int amount)
            : this()
        {
            this.world = world;
            this.amount = amount;

            r = new Random();

            MakeDefaultParticles(8);

            MakeCenterParticle();

            MakeBeamSprings();
        }

        /// <summary>
        /// This overwrites rather than adds, giving each particle and the center particle the
        /// world's gravity as the base that AddAccelaration adds to.
        /// </summary>
        public void ResetAccelarationByRecentGravity()
        {
            var a = world.Gravity;
            centerParticle.Accelaration = a;
            for (int i = 0; i < particles.Length; i += 1)
            {
                particles[i].Accelaration = a;
            }
        }

        public void Tick()
        {
            // Landing flags are cleared first, so only collisions in this tick can set them; all
            // springs then tick before any particle does.
            landing = false;
            for (int i = 0; i < particles.Length; i += 1)
            {
                particles[i].Landing = false;
            }

            for (int i = 0; i < edges.Length; i += 1)
            {
                edges[i].Tick();
            }
            for (int i = 0; i < beams.Length; i += 1)
            {
                beams[i].Tick();
            }
            centerParticle.Tick();
            world.Collide(centerParticle);
            for (int i = 0; i < particles.Length; i += 1)
            {
                particles[i].Tick();

                world.Collide(particles[i]);
                if (particles[i].Landing)
                {
                    landing = true;
                }
                // Draw builds its curve from this cached array, not from the particles.
                points[i] = particles[i].Point;
            }
            UpdateMatrix();
            face.Tick();
        }

        public void AddAccelaration(Dot power)
        {
            for (int i = 0; i < particles.Length; i += 1)
            {
                particles[i].Accelaration.Add(power);
            }
        }

        /// <summary>
        /// Builds a frame with its origin at particle 0 and its local +y axis along the unit
        /// direction to the center; MossFace draws in this frame. If particle 0 sits on the center,
        /// the direction is undefined and the previous matrix is kept.
        /// </summary>
        private void UpdateMatrix()
        {
            var c = Center;
            var p = particles[0].Point;

            var d = c - p;
            if (d.SquareLength <= 0) return;
            d.Normalize();
            matrix.Dispose();
            matrix = new Matrix(d.Y, -d.X, d.X, d.Y, p.X, p.Y);
        }

        /// <summary>
        /// The outline polygon in blue is drawn only while the world's guide is visible.
        /// </summary>
        public void Draw(Graphics g)
        {
            using (var gp = new GraphicsPath(FillMode.Winding))
            {
                gp.AddClosedCurve(points, tension);
                g.FillPath(Brushes.Pink, gp);
                g.DrawPath(Pens.DarkOrange, gp);
            }

            face.Draw(g);
            if (world.GuideVisible)
            {
                g.DrawPolygon(Pens.Blue, points);
            }
        }
    }
}
