/*
 * Links two particles and pushes them toward a rest length with equal and opposite accelerations.
 * It also keeps a circle around itself for the overlap search in Bodies.
 */
namespace Moss
{
	using System;

	public class Spring
	{
		public Moss Owner;
		public Particle l;
		public Particle r;
		private Sphere sphere = new Sphere();
		public float DefaultLength = 100;

		public const float sustain = 0.5f;

		public Spring(Moss owner, Particle l, Particle r)
		{
			this.Owner = owner;
			this.l = l;
			this.r = r;
		}

		public void Tick()
		{
			Dot v = r.Point - l.Point;
			float len = v.Length;

			// Coincident particles have no direction, and the scaling below would divide by zero.
			if (len <= 0)
			{
				return;
			}

			// Example: rest length 100 and length 120 give stretch 20, so v becomes the unit
			// direction times 10 and the two ends are pulled together; a shorter spring pushes
			// them apart.
			float stretch = len - DefaultLength;
			v.Scale((stretch * sustain) / len);
			l.Accelaration.Add(v);
			r.Accelaration.Subtract(v);
		}

		public Dot Center
		{
			get 
			{
				Dot d = l.Point + r.Point;
				d.Scale(0.5f);
				return d; 
			}
		}

		public float SquareLength
		{
			get 
			{ 
				return Dot.SquareDistance(l.Point, r.Point);
			}
		}

		public static float Distance(Spring l, Spring r)
		{
			return Dot.Distance(l.Center, r.Center);
		}
		
		public void UpdateBoundingSphere()
		{
			this.sphere.Center = this.Center;
			// The radius is the full length, twice what is needed to reach either end from the
			// midpoint.
			this.sphere.Radius = (float)Math.Sqrt(this.SquareLength);
		}

		public Sphere BoundingSphere
		{
			get { return this.sphere; }
		}

		public void CaptureDefaultLength()
		{
			this.DefaultLength = (float)Math.Sqrt(this.SquareLength);
		}
	}
}
