namespace PriraVio.Image
{
    /// <summary>Integer area from (x, y) up to, not including, (x2, y2)</summary>
    public struct AtlasRectangle
    {
        public int x, y, x2, y2;
        public int Width { get { return x2 - x; } }
        public int Height { get { return y2 - y; } }

        public AtlasRectangle(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            x2 = x + width;
            y2 = y + height;
        }
    }
}
