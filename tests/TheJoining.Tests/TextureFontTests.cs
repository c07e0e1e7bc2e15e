/*
 * Tests TextureFontReader's binary layout, TextureFont's measuring and word wrap with a
 * fixed-width font, and SpriteString's gradual reveal, judged by rendered width. The reader and
 * measuring tests need no game, because the fixed font has no texture, while the SpriteString
 * tests use the game's device and default font.
 */
using System;
using System.IO;
using System.Text;
using LudumDare.Client;
using Microsoft.Xna.Framework;
using TextureFontLib;
using Xunit;

namespace TheJoining.Tests
{
    public class TextureFontTests
    {
        [Fact]
        public void ReadFontReadsHeaderCharactersAndGlyphs()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // The layout written is: the version, the name's length and its ASCII bytes, bold and
            // italic as one byte each, and the point size as a float.
            writer.Write(3);
            writer.Write(2);
            writer.Write(Encoding.ASCII.GetBytes("Ab"));
            writer.Write(true);
            writer.Write(false);
            writer.Write(12.5f);
            // These are the line size, horizontal space and vertical space, followed by the count
            // of 2 characters whose bytes come next.
            foreach (int value in new[] { 19, 2, 1, 2 })
            {
                writer.Write(value);
            }
            writer.Write(Encoding.ASCII.GetBytes("xy"));
            // Five ints per glyph, in the order of the characters above.
            foreach (int value in new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 })
            {
                writer.Write(value);
            }

            TextureFontInfo info = new TextureFontReader().ReadFont(stream.ToArray());

            Assert.Equal((3, "Ab", true, false, 12.5f), (info.Version, info.Name, info.Bold, info.Italic, info.PointSize));
            Assert.Equal((19, 2, 1), (info.LineSize, info.HSpace, info.VSpace));
            Assert.Equal("xy", new string(info.Characters));
            Assert.Equal(new Glyph(1, 2, 3, 4, 5), info.Glyphs['x']);
            Assert.Equal(new Glyph(6, 7, 8, 9, 10), info.Glyphs['y']);
        }

        [Fact]
        public void CalcWidthStopsPastMaxWidth()
        {
            TextureFont font = Helpers.FixedFont();

            Assert.Equal(60, font.CalcWidth("abcdef"));
            // Past a maximum width of 25 the result is 26, one more than the limit, rather than
            // the 30 of three glyphs.
            Assert.Equal(26, font.CalcWidth("abcdef", 25));
        }

        [Fact]
        public void WordWrapBreaksBeforeAWordAtNewLinesAndInsideALongWord()
        {
            TextureFont font = Helpers.FixedFont();

            WordWrapInfo words = font.WordWrap("aa bb cc", 55);
            Assert.Equal(new[] { 6 }, words.NewLines);
            Assert.Equal(20, words.Height);

            // A newline breaks at its own index, 2, whatever the width.
            Assert.Equal(new[] { 2 }, font.WordWrap("aa\nbb", 0).NewLines);

            // 35 wide holds three glyphs a line: "abc", "def", "gh"; the widest is 30.
            WordWrapInfo longWord = font.WordWrap("abcdefgh", 35);
            Assert.Equal(new[] { 3, 6 }, longWord.NewLines);
            Assert.Equal(30, longWord.Width);
        }
    }

    [Collection("Game")]
    public class SpriteStringTests
    {
        [Fact]
        public void AStringWithASpeedShowsMoreCharactersAsTimePasses()
        {
            SpriteString text = Engine.DefaultFont.Regular.CreateString("MMMMMMMM", 0, 0, Color.White, speed: 10);
            var start = TimeSpan.FromSeconds(1);

            // The first render covers draws up to 0.1 s after the start and the later one 0.5 s,
            // so the later text must be wider. A first width of at least 1 shows something was
            // drawn.
            int first = Helpers.DrawnWidth(Helpers.Render(200, 30, batch => { text.Draw(batch, start); text.Draw(batch, start + TimeSpan.FromSeconds(0.1)); }), 200);
            int later = Helpers.DrawnWidth(Helpers.Render(200, 30, batch => text.Draw(batch, start + TimeSpan.FromSeconds(0.5))), 200);

            Assert.InRange(first, 1, later - 1);
        }

        [Fact]
        public void DrawingAStringWithASpeedButNoTimeDrawsItWhole()
        {
            TextureFont font = Engine.DefaultFont.Regular;

            int whole = Helpers.DrawnWidth(Helpers.Render(200, 30, batch => font.DrawString(batch, "MMMM", 0, 0, Color.White)), 200);
            // With a speed but no time, the string is drawn whole, as wide as with no speed at
            // all.
            int untimed = Helpers.DrawnWidth(Helpers.Render(200, 30, batch => font.DrawString(batch, "MMMM", 0, 0, Color.White, speed: 10)), 200);

            Assert.Equal(whole, untimed);
        }
    }
}
