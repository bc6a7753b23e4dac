/*
 * Describes an axis-aligned rectangle by its corners x1, y1 and x2, y2. Offset, Scale and Expand
 * change the struct in place and then return a copy, so in a chain such as r.Offset(1, 0).Scale(2)
 * only the first call changes r. The operators work on each corner value separately, so * scales
 * about the origin, unlike Scale.
 */
namespace PriraVio.Utility
{
	public struct VectorRectangle
	{
		public float Width { get { return x2 - x1; } }
		public float Height { get { return y2 - y1; } }
		public static VectorRectangle Empty { get { return new VectorRectangle(0); } }
		public float x1, y1, x2, y2;

		public VectorRectangle(float x1, float y1, float x2, float y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}
		public VectorRectangle(float width, float height)
		{
			x1 = -width / 2;
			y1 = -height / 2;
			x2 = width / 2;
			y2 = height / 2;
		}
		public VectorRectangle(float size)
		{
			x1 = -size / 2;
			y1 = -size / 2;
			x2 = size / 2;
			y2 = size / 2;
		}
		public static VectorRectangle SameValue(float value)
		{
			return new VectorRectangle(value, value, value, value);
		}

		public VectorRectangle Copy()
		{
			return new VectorRectangle(x1, y1, x2, y2);
		}

		public VectorRectangle Offset(float x, float y)
		{
			x1 += x;
			x2 += x;
			y1 += y;
			y2 += y;
			return this;
		}
		public VectorRectangle Scale(float amount)
		{
			return Scale(amount, amount);
		}
		public VectorRectangle Scale(float x, float y)
		{
			// Scales about the centre: x1 0 and x2 4 with x 2 give centre 2, which yields x1 -2
			// and x2 6.
			float o = (x2 - x1) / 2 + x1; // origin
			x1 = (x1 - o) * x + o;
			x2 = (x2 - o) * x + o;
			o = (y2 - y1) / 2 + y1; // origin
			y1 = (y1 - o) * y + o;
			y2 = (y2 - o) * y + o;
			return this;
		}
		public VectorRectangle Expand(float amount)
		{ 
			return Expand(amount, amount);
		}
		public VectorRectangle Expand(float x, float y)
		{
			// The amounts are totals split between both sides, so Expand(2) turns 0..4 into -1..5.
			x1 -= x / 2f;
			x2 += x / 2f;
			y1 -= y / 2f;
			y2 += y / 2f;
			return this;
		}
		public bool Intersects(float x, float y)
		{
			// The comparisons are strict, so points on the border, and rectangles that only share
			// an edge, do not intersect.
			return x > x1 && x < x2 && y > y1 && y < y2;
		}
		public bool Intersects(VectorRectangle r)
		{
			return x1 < r.x2 && x2 > r.x1 && y1 < r.y2 && y2 > r.y1;
		}
		public void ClampToInt()
		{
			// The casts truncate toward zero, so -1.5 becomes -1 and 1.5 becomes 1.
			x1 = (int)x1;
			x2 = (int)x2;
			y1 = (int)y1;
			y2 = (int)y2;
		}

		public override string ToString()
		{
			return $"x1:{x1} y1:{y1} x2:{x2} y2:{y2} Width:{Width} Height:{Height}";
		}

		public static VectorRectangle operator *(VectorRectangle a, float b)
		{
			return new VectorRectangle(a.x1 * b, a.y1 * b, a.x2 * b, a.y2 * b);
		}
		public static VectorRectangle operator /(VectorRectangle a, float b)
		{
			return new VectorRectangle(a.x1 / b, a.y1 / b, a.x2 / b, a.y2 / b);
		}
		public static VectorRectangle operator +(VectorRectangle a, VectorRectangle b)
		{
			return new VectorRectangle(a.x1 + b.x1, a.y1 + b.y1, a.x2 + b.x2, a.y2 + b.y2);
		}
		public static VectorRectangle operator -(VectorRectangle a, VectorRectangle b)
		{
			return new VectorRectangle(a.x1 - b.x1, a.y1 - b.y1, a.x2 - b.x2, a.y2 - b.y2);
		}
	}
}
