/*
 * Holds two values of the same type as l and r.
 */
namespace Moss
{
	public struct Pair<T>
	{
		public T l;
		public T r;

		public Pair(T l, T r)
		{
			this.l = l;
			this.r = r;
		}
	}
}
