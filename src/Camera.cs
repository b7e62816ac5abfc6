/*
 * Follows the mosses each tick. It eases its center toward their centroid, eases zoom so the
 * farthest particle stays in view, adds a decaying shake, and rebuilds Matrix, which World uses
 * for drawing and for gravity.
 */
namespace Moss
{
    using System.Drawing.Drawing2D;

    public class Camera
    {
        private World world;
        private Dot center = new Dot(320, 240);
        private Dot goalCenter = new Dot(320, 240);
        private Dot pureCenter = new Dot(320, 240);
        private Dot quake;

        public float Rotation;
        private float goalZoom = 1;
        private float zoom = 1;
        public Matrix Matrix = new Matrix();

        public Camera(World world)
        {
            this.world = world;
        }

        public void AddQuake(Dot power)
        {
            this.quake.Add(power);
        }

        public void Tick()
        {
            this.goalCenter = this.world.Mosses.ComputeCenterOfParticles();
            
            Particle particle = this.world.Mosses.FindFarestParticle(this.goalCenter);
            if (particle != null)
            {
                // Example: a farthest particle 120 away gives 320 / 320 = 1, and one 440 away
                // gives 0.5.
                this.goalZoom = 320 / (Dot.Distance(this.goalCenter, particle.Point) + 200);
            }

            // Lerp weights its first argument by t, so the center keeps 99% of its last value,
            // shake included, and moves 1% toward the goal; the shake keeps 80% per tick.
            this.pureCenter = Dot.Lerp(this.center, this.goalCenter, 0.99f);
            this.quake = Dot.Lerp(this.quake, Dot.Empty, 0.8f);

            this.center = this.pureCenter;
            this.center.Add(this.quake);

            this.zoom = Dot.Lerp(this.zoom, this.goalZoom, 0.99f);
			        
            this.Matrix.Reset();
            
            // GDI+ prepends by default, so points are shifted by -center, scaled, rotated in
            // degrees, then moved to the window middle.
            this.Matrix.Translate(320, 240);
            this.Matrix.Rotate(this.Rotation);
            this.Matrix.Scale(this.zoom, this.zoom);
            this.Matrix.Translate(-this.center.X, -this.center.Y);
        }
    }
}
