/*
 * Draws a piece of text with a TextureFont and can reveal it one character at a time. Setting
 * MaxWidth asks the font to word-wrap the text and stores the line-start indices, which Draw
 * follows as it walks the characters and copies each glyph's rectangle from the font texture.
 * Reveal progress lives in textPos, gameTime and elapsed. For the reveal to advance, the same
 * instance must be drawn every frame with the running total game time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TextureFontLib
{
    public class SpriteString
    {
        /// <summary>
        /// Index of the last character drawn; the draw loop includes this index.
        /// </summary>
        private int textPos;
        private int maxWidth;

        public float X { get; set; }
        public float Y { get; set; }
        public Color Color { get; set; }
        public bool Visible { get; set; }
        public TextureFont Font { get; set; }
        public Texture2D Texture { get; set; }
        public int Speed { get; set; }
        public float Scale { get; set; }
        public string Text { get; private set; }
        public FontAlign Align { get; set; }
        public WordWrapInfo WordWrap { get; private set; }

        /// <summary>
        /// Total game time passed to the previous Draw; Zero means the timed reveal has not
        /// started.
        /// </summary>
        private TimeSpan gameTime = TimeSpan.Zero;
        /// <summary>
        /// Leftover milliseconds, always shorter than one character interval, carried into the next
        /// frame.
        /// </summary>
        private TimeSpan elapsed = TimeSpan.Zero;

        public SpriteString(TextureFont font, string text, float x, float y, Color color, int maxWidth, int speed, FontAlign align, bool visible, float scale)
        {
            Align = align;
            X = x;
            Y = y;
            Color = color;
            Visible = visible;
            Font = font;
            Speed = speed;
            Text = text;
            Scale = scale;
            // Must come after Font, Text and Scale, because the MaxWidth setter wraps Text with
            // Font at this Scale.
            MaxWidth = maxWidth;
        }

        public void Draw(SpriteBatch batch)
        {
            // Jumps to the end, so this instance shows all its text from now on and any reveal is
            // over.
            textPos = Text.Length;
            Draw(batch, TimeSpan.Zero);
        }

        public void Draw(SpriteBatch batch, TimeSpan totalGameTime)
        {
            if (!Visible)
            {
                return;
            }

            // The first timed call only records the start time and draws nothing this frame.
            if (Speed > 0 && textPos < Text.Length && gameTime == TimeSpan.Zero)
            {
                gameTime = totalGameTime;
                return;
            }

            if (Speed > 0 && textPos < Text.Length)
            {
                elapsed += totalGameTime - gameTime;

                // With Speed 20 a character takes 50 ms, so 120 ms elapsed reveals 2 more
                // characters and carries 20 ms forward.
                var charMs = 1000f / Speed;
                textPos += (int)((float)elapsed.TotalMilliseconds / charMs);

                elapsed = TimeSpan.FromMilliseconds(elapsed.TotalMilliseconds % charMs);
            }
            else
            {
                textPos = Text.Length;
            }

            var line = 0;
            // The pen starts offset up and left by the font's scaled spacing.
            var x = X - Font.HSpace * Scale;
            var charX = x;
            var y = Y - Font.VSpace * Scale;
            var newLines = WordWrap.Width > 0 && WordWrap.NewLines.Count > 0;

            for (var i = 0; i <= textPos && i < Text.Length; i++)
            {
                Glyph? nextGlyph;
                var c = Text[i];

                if (c == '\n' || c == '\r')
                {
                    nextGlyph = null;
                }
                else if (Font.Glyphs.ContainsKey(c))
                {
                    nextGlyph = Font.Glyphs[c];
                }
                else
                {
                    // Characters missing from the font draw as '?', so the glyph table must
                    // contain '?'.
                    nextGlyph = Font.Glyphs['?'];
                }

                // Breaks are ascending text indices, checked before drawing, so the character at a
                // break starts the new line.
                if (newLines && WordWrap.NewLines[line] == i)
                {
                    y += Font.LineSize * Scale;
                    charX = x;
                    line++;

                    if (line >= WordWrap.NewLines.Count)
                    {
                        newLines = false;
                    }
                }

                if (nextGlyph.HasValue)
                {
                    var glyph = nextGlyph.Value;
                    batch.Draw(Font.Texture, new Vector2(charX, y), new Rectangle(glyph.X, glyph.Y, glyph.Width, glyph.Height), Color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);

                    charX += glyph.Advance * Scale;
                }
            }

            gameTime = totalGameTime;
        }

        public int MaxWidth
        {
            get
            {
                return maxWidth;
            }
            set
            {
                maxWidth = value;
                // Wrapping works in unscaled font units: MaxWidth 200 at Scale 2 wraps at 100; 0
                // stays 0, which WordWrap treats as no limit.
                this.WordWrap = Font.WordWrap(Text, (int)Math.Round(maxWidth * (1f / Scale)));
            }
        }
    }
}
