/*
 * Circle bound that tests overlap by comparing the squared center distance with the squared radius
 * sum, so touching counts.
 */
namespace Moss
{
	public class Sphere
	{
		public Dot Center;
		public float Radius;

		public static bool Intersect(Sphere l, Sphere r)
		{
			float radiusSum = l.Radius + r.Radius;
			return Dot.SquareDistance(l.Center, r.Center) <=
				radiusSum * radiusSum;
		}
	}
}
