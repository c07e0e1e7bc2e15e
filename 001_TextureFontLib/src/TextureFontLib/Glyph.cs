/*
 * Holds one character's source rectangle in the font texture and its Advance, the horizontal
 * distance the pen moves after drawing it; ToString prints all five values.
 */
namespace TextureFontLib
{
    public struct Glyph
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public int Advance;

        public Glyph(int x, int y, int width, int height, int advance)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Advance = advance;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}, {3}, {4})", X, Y, Width, Height, Advance);
        }
    }
}
