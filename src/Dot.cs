/*
 * Mutable 2D float vector with in-place and returning arithmetic, lengths and distances, linear
 * blending, and an implicit conversion to PointF for drawing.
 */
namespace Moss
{
	using System;
	using System.Drawing;

	public struct Dot
	{
		public static readonly Dot Empty = new Dot(0, 0);

		/// <summary>
		/// As a struct with public fields, the in-place methods change the variable they are called
		/// on; on a copy read from a property, only the copy changes.
		/// </summary>
		public float X;
		public float Y;

		public Dot(float x, float y)
		{
			X = x;
			Y = y;
		}

		public void Add(float x, float y)
		{
			X += x;
			Y += y;
		}

		public void Add(Dot o)
		{
			X += o.X;
			Y += o.Y;
		}

		public void Subtract(Dot o)
		{
			X -= o.X;
			Y -= o.Y;
		}

		public void Subtract(float x, float y)
		{
			X -= x;
			Y -= y;
		}

		public static implicit operator PointF(Dot o)
		{
			return new PointF(o.X, o.Y);
		}

		public void Normalize()
		{
			// A zero vector gives an infinite scale and NaN components, so callers need a nonzero
			// vector.
			float scale = 1 / (float)Math.Sqrt(X * X + Y * Y);
			X *= scale;
			Y *= scale;
		}

		public static Dot Normalize(Dot p)
		{
			float scale = 1 / (float)Math.Sqrt(p.X * p.X + p.Y * p.Y);
			return new Dot(p.X * scale, p.Y * scale);
		}


		public static PointF Multiply(PointF p, float scale)
		{
			return new PointF(p.X * scale, p.Y * scale);
		}

		public static PointF Subtract(PointF a, PointF b)
		{
			return new PointF(a.X - b.X , a.Y - b.Y);
		}

		public static Dot operator +(Dot a, Dot b)
		{
			return new Dot(a.X + b.X , a.Y + b.Y);
		}

		public static Dot operator -(Dot a, Dot b)
		{
			return new Dot(a.X - b.X , a.Y - b.Y);
		}

		public void Scale(float scale)
		{
			X *= scale;
			Y *= scale;
		}

		public float Length
		{
			get { return (float)Math.Sqrt(X * X + Y * Y); }
		}

		public float SquareLength
		{
			get { return X * X + Y * Y; }
		}

		public static float Distance(Dot a, Dot b)
		{
			Dot v = new Dot(b.X - a.X, b.Y - a.Y);
			return v.Length;
		}

		/// <summary>
		/// Skips the square root, which is enough for comparisons such as Sphere.Intersect.
		/// </summary>
		public static float SquareDistance(Dot a, Dot b)
		{
			Dot v = new Dot(b.X - a.X, b.Y - a.Y);
			return v.SquareLength;
		}

		public override string ToString()
		{
			return string.Format("({0},{1})", X, Y);
		}

		/// <summary>
		/// Reads a and b at the same indices it writes in d, so both need at least d.Length items.
		/// </summary>
		public static void Lerp(PointF[] d, PointF[] a, PointF[] b, float t)
		{
			for (int i = 0; i < d.Length; i++)
			{
				d[i] = Lerp(a[i], b[i], t);
			}
		}

		public static PointF Lerp(PointF a, PointF b, float t)
		{
			return new PointF(Lerp(a.X, b.X, t), Lerp(a.Y, b.Y, t));
		}

		public static Dot Lerp(Dot a, Dot b, float t)
		{
			return new Dot(Lerp(a.X, b.X, t), Lerp(a.Y, b.Y, t));
		}

		/// <summary>
		/// t weights a, not b: t = 1 returns a and t = 0 returns b, while Lerp(10, 20, 0.8) gives
		/// 20 + (-10)(0.8) = 12.
		/// </summary>
		public static float Lerp(float a, float b, float t)
		{
			return b + (a - b) * t;
		}
	}
}
