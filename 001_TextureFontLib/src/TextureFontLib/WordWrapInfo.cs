/*
 * Result of TextureFont.WordWrap: ascending text indices where new lines begin, plus the widest
 * line and the total height in unscaled font units.
 */
using System.Collections.Generic;

namespace TextureFontLib
{
    public struct WordWrapInfo
    {
        public List<int> NewLines;
        public int Width;
        public int Height;

        public WordWrapInfo(List<int> newLines, int width, int height)
        {
            this.NewLines = newLines;
            this.Width = width;
            this.Height = height;
        }
    }
}
