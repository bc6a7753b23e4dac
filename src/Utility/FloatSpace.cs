/*
 * Holds four per-side float amounts. Width totals the left and right sides, and Height totals the
 * top and bottom sides. The constructors set all sides alike, horizontal and vertical pairs, or
 * each side separately. The operators work side by side, scaling by a scalar or adding and
 * subtracting two values.
 */
namespace PriraVio.Utility
{
    public struct FloatSpace
    {
        public float left, right, top, bottom;
        public float Width => left + right;
        public float Height => top + bottom;
        public FloatSpace(float same_all_sides)
        {
            left = same_all_sides;
            right = same_all_sides;
            top = same_all_sides;
            bottom = same_all_sides;
        }
        public FloatSpace(float horizontal, float vertical)
        {
            left = horizontal;
            right = horizontal;
            top = vertical;
            bottom = vertical;
        }
        /// <summary>
        /// The arguments go left, top, right, bottom, unlike the field declaration order; the
        /// operators below pass them in this order.
        /// </summary>
        public FloatSpace(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
        public void SnapToPixel()
        {
            // Adding 0.5 and then casting rounds positive values to nearest: 2.5 gives 3 and 2.4
            // gives 2. Negative values are truncated toward zero, so -2.7 gives -2.
            left = (int)(left + 0.5f);
            right = (int)(right + 0.5f);
            top = (int)(top + 0.5f);
            bottom = (int)(bottom + 0.5f);
        }

        public static FloatSpace operator *(FloatSpace space, float value)
        {
            return new FloatSpace(space.left * value, space.top * value, space.right * value, space.bottom * value);
        }
        public static FloatSpace operator /(FloatSpace space, float value)
        {
            return new FloatSpace(space.left / value, space.top / value, space.right / value, space.bottom / value);
        }
        public static FloatSpace operator +(FloatSpace a, FloatSpace b)
        {
            return new FloatSpace(a.left + b.left, a.top + b.top, a.right + b.right, a.bottom + b.bottom);
        }
        public static FloatSpace operator -(FloatSpace a, FloatSpace b)
        {
            return new FloatSpace(a.left - b.left, a.top - b.top, a.right - b.right, a.bottom - b.bottom);
        }
    }
}
