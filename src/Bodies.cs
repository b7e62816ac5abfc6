/*
 * Finds pairs of springs from different owners whose bounding circles touch, refreshing each
 * circle first. The work runs only as the returned sequence is enumerated, and each unordered pair
 * is tested once.
 */
namespace Moss
{
	using System.Collections.Generic;

	public class Bodies
	{
		readonly List<Spring> springs = new List<Spring>();

		public IEnumerable<Pair<Spring>> ApproachedSprings(IEnumerable<Spring> Springs)
		{
			this.springs.Clear();
			foreach (Spring o in Springs)
			{
				o.UpdateBoundingSphere();
				springs.Add(o);
			}

			for (int i = 0; i < springs.Count; i++)
			{
				for (int j = i + 1; j < springs.Count; j++)
				{
					if (springs[i].Owner != springs[j].Owner &&
						Sphere.Intersect(springs[i].BoundingSphere, springs[j].BoundingSphere))
					{
						yield return new Pair<Spring>(springs[i], springs[j]);
					}
				}
			}
		}
	}
}
