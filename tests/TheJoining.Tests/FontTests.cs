/*
 * Tests Font's measures against its faces' raw measures and against rendered pixels, using the
 * content font from Engine.LoadFont and fixed-width fonts built in code. It also tests the
 * fallback to the regular face.
 */
using LudumDare.Client;
using Microsoft.Xna.Framework;
using TextureFontLib;
using Xunit;

namespace TheJoining.Tests
{
    [Collection("Game")]
    public class FontTests
    {
        [Fact]
        public void AFamilyLoadedFromContentMeasuresAndDraws()
        {
            Font font = Engine.LoadFont(Helpers.FontName);
            float size = font.Regular.FontInfo.PointSize;
            int width = font.CalcWidth("Hello", size, false, false);

            // At the face's own point size the scale is 1, so the raw and scaled measures must
            // agree, and doubling the size doubles the width.
            Assert.Equal(font.Regular.CalcWidth("Hello"), width);
            Assert.Equal(font.Regular.LineSize, font.GetLineSize(size, false, false));
            Assert.Equal(2 * width, font.CalcWidth("Hello", 2 * size, false, false));

            int drawn = Helpers.DrawnWidth(Helpers.Render(200, 60, batch => Font.DrawString(batch, Helpers.FontName, "Hello", size, 0, 0, Color.White, false, false)), 200);
            int drawnTwice = Helpers.DrawnWidth(Helpers.Render(200, 60, batch => Font.DrawString(batch, Helpers.FontName, "Hello", 2 * size, 0, 0, Color.White, false, false)), 200);

            // Glyph pixels need not end exactly at the advance width, so rendering is checked
            // within 3 pixels, or 6 at double size.
            Assert.InRange(drawn, width - 3, width + 3);
            Assert.InRange(drawnTwice, 2 * width - 6, 2 * width + 6);
        }

        [Fact]
        public void AMissingFaceFallsBackToRegular()
        {
            TextureFont regular = Helpers.FixedFont(10);
            var font = new Font("Fixed", regular, Helpers.FixedFont(20), null, null);

            // The fixed fonts have a point size of 12, so size 12 means a scale of 1. Bold is 4 ×
            // 20 = 80; italic and bold italic are null, fall back to regular, and give 4 × 10 =
            // 40.
            Assert.Equal(80, font.CalcWidth("abcd", 12, true, false));
            Assert.Equal(40, font.CalcWidth("abcd", 12, false, true));
            Assert.Equal(40, font.CalcWidth("abcd", 12, true, true));

            // The content font has no bold face.
            Font loaded = Engine.LoadFont(Helpers.FontName);
            Assert.Equal(loaded.CalcWidth("Hello", 12, false, false), loaded.CalcWidth("Hello", 12, true, false));
        }
    }
}
