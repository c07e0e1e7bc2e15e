/*
 * Wraps a loaded font description and its texture to measure text, compute word-wrap line breaks
 * and build SpriteString objects that draw it. All measuring sums each glyph's Advance from the
 * Glyphs table. WordWrap returns the text indices where new lines start, which SpriteString.Draw
 * matches in its character loop. DrawString builds a one-off SpriteString and draws all of its
 * text at once, while CreateString returns one the caller can keep and redraw each frame for a
 * timed reveal. The metric properties at the end read straight through FontInfo, so FontInfo must
 * be set before anything is measured or drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;

namespace TextureFontLib
{
    public enum FontAlign
    {
        LEFT,
        /// <summary>
        /// BOTTOM equals LEFT and TOP equals RIGHT, so the enum holds only three distinct values.
        /// </summary>
        BOTTOM = LEFT,
        CENTER,
        RIGHT,
        TOP = RIGHT
    }

    public class TextureFont
    {
        public TextureFontInfo FontInfo { get; set; }

        public Texture2D Texture { get; set; }

        public TextureFont(TextureFontInfo fontInfo, Texture2D texture)
        {
            FontInfo = fontInfo;
            Texture = texture;
        }

        public int CalcWidth(string text)
        {
            return CalcWidth(text, 0);
        }

        /// <summary>
        /// Characters without a glyph add nothing. With a positive maxWidth the sum stops once it
        /// reaches the limit and returns maxWidth + 1 as an overflow mark: advances of 10 with
        /// maxWidth 25 give 10, 20, 30, then 26.
        /// </summary>
        public int CalcWidth(string text, int maxWidth)
        {
            var width = 0;

            foreach (var ch in text)
            {
                if (Glyphs.ContainsKey(ch))
                {
                    width += Glyphs[ch].Advance;

                    if (maxWidth > 0 && width >= maxWidth)
                    {
                        width = maxWidth + 1;
                        break;
                    }
                }
            }

            return width;
        }

        /// <summary>
        /// Splits on spaces and adds word widths until a word would reach maxWidth, then records a
        /// break at that word's start index. Words that contain '\n', or that are too wide for a
        /// line of their own, are laid out character by character instead. Height starts at one
        /// LineSize and grows by one per break.
        /// </summary>
        public WordWrapInfo WordWrap(string text, int maxWidth)
        {
            if (maxWidth == 0)
            {
                maxWidth = Int32.MaxValue;
            }

            var newLines = new List<int>();
            var height = LineSize;
            int wordSize;
            int width = 0;
            int maxLineWidth = 0;
            int pos = 0;
            bool newLine;

            // pos is the text index where the current word starts.
            foreach (var word in text.Split(new[] { ' ' }))
            {
                newLine = false;
                
                if (word.Contains('\n'))
                {
                    newLine = true;
                }

                wordSize = CalcWordSize(word);

                // Lines must stay strictly below maxWidth: with width 60 and a 40-wide word, 100
                // >= 100 forces a break at maxWidth 100.
                if ((width + wordSize) >= maxWidth || newLine)
                {
                    if (wordSize < maxWidth && !newLine)
                    {
                        height += LineSize;
                        width = wordSize;

                        newLines.Add(pos);
                    }
                    else
                    {
                        // charPos tracks each character's index in the full text, so breaks inside
                        // the word point at the right place.
                        var charPos = pos;
                        foreach (var ch in word)
                        {
                            // Taken before each character, so a line's width is captured before a
                            // break resets it.
                            maxLineWidth = Math.Max(maxLineWidth, width);
                            if (ch == '\n')
                            {
                                // The break sits on the '\n' itself; Draw draws nothing for it, so
                                // what follows starts at the line start.
                                newLines.Add(charPos);
                                height += LineSize;
                                width = 0;

                                charPos++;
                                continue;
                            }
                            else if (ch == '\r')
                            {
                                charPos++;
                                continue;
                            }

                            Glyph glyph;
                            if (Glyphs.ContainsKey(ch))
                            {
                                glyph = Glyphs[ch];
                            }
                            else
                            {
                                glyph = Glyphs['?'];
                            }

                            // A character that would reach the limit becomes the first character
                            // of a new line.
                            if ((width + glyph.Advance) >= maxWidth)
                            {
                                newLines.Add(charPos);
                                height += LineSize;
                                width = glyph.Advance;
                            }
                            else
                            {
                                width += glyph.Advance;
                            }

                            charPos++;
                        }
                    }
                }
                else
                {
                    width += wordSize;
                }

                // The +1 accounts for the space that Split removed.
                pos += word.Length + 1;
                maxLineWidth = Math.Max(maxLineWidth, width);
                // Every word, including the last, is followed by a space advance, so the font
                // needs a ' ' glyph. maxLineWidth is updated just before this, so trailing spaces
                // never count toward it.
                width += Glyphs[' '].Advance;
            }

            return new WordWrapInfo(newLines, maxLineWidth, height);
        }

        /// <summary>
        /// Unknown characters count as zero here, while wrapping and drawing use the '?' glyph for
        /// them.
        /// </summary>
        public int CalcWordSize(string word)
        {
            var width = 0;

            foreach (var ch in word)
            {
                if (Glyphs.ContainsKey(ch))
                {
                    width += Glyphs[ch].Advance;
                }
            }

            return width;
        }

        public SpriteString CreateString(string text, float x, float y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
        {
            // Math.Round rounds halves to even, so 2.5 becomes 2.
            return CreateString(text, (int)Math.Round(x), (int)Math.Round(y), color, maxWidth, speed, visible, scale);
        }

        public SpriteString CreateString(string text, Vector2 pos, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
        {
            return CreateString(text, pos.X, pos.Y, color, maxWidth, speed, visible, scale);
        }

        public SpriteString CreateString(string text, int x, int y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
        {
            // Every CreateString overload ends here with FontAlign.RIGHT.
            return new SpriteString(this, text, x, y, color, maxWidth, speed, FontAlign.RIGHT, visible, scale);
        }

        public void DrawString(SpriteBatch batch, string text, float x, float y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
        {
            DrawString(batch, text, (int)Math.Round(x), (int)Math.Round(y), color, maxWidth, speed, visible, scale);
        }

        public void DrawString(SpriteBatch batch, string text, Vector2 pos, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
        {
            DrawString(batch, text, pos.X, pos.Y, color, maxWidth, speed, visible, scale);
        }

        /// <summary>
        /// Each call builds a new SpriteString and wraps the text again; Draw(batch) shows all the
        /// text, so speed has no visible effect here.
        /// </summary>
        public void DrawString(SpriteBatch batch, string text, int x, int y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
        {
            var spriteString = CreateString(text, x, y, color, maxWidth, speed, visible, scale);
            spriteString.Draw(batch);
        }

        /// <summary>
        /// Afterwards the font can't be used, because every metric property reads through the
        /// now-null FontInfo.
        /// </summary>
        public void Dispose()
        {
            FontInfo = null;
            
            if (Texture != null && !Texture.IsDisposed)
            {
                Texture.Dispose();
            }

            Texture = null;
        }

        public int Version
        {
            get { return FontInfo.Version; }
        }

        public int LineSize
        {
            get { return FontInfo.LineSize; }
        }

        public int HSpace
        {
            get { return FontInfo.HSpace; }
        }

        public int VSpace
        {
            get { return FontInfo.VSpace; }
        }

        public int CharNum
        {
            get { return FontInfo.CharNum; }
        }

        public char[] Characters
        {
            get { return FontInfo.Characters; }
        }

        public Dictionary<char, Glyph> Glyphs
        {
            get { return FontInfo.Glyphs; }
        }
    }
}
