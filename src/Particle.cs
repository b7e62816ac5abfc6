/*
 * Point mass stepped once per tick: acceleration times 0.02 goes into velocity, and the whole
 * velocity is added to position, so an acceleration of (0, 50) adds (0, 1) per tick.
 */
namespace Moss
{
	using System.Drawing;

	public class Particle
	{
		private const float deltaTime = 0.02f;

		public Dot Point;
		public Dot Velocity;
		public Dot Accelaration;
		public bool Landing;

		public void Tick()
		{
			Velocity.X += Accelaration.X * deltaTime;
			Velocity.Y += Accelaration.Y * deltaTime;

			Point.Add(Velocity);
		}
	}
}
