/*
 * Content pipeline reader that turns a serialized font asset into a TextureFontInfo. Read takes a
 * length-prefixed byte block from the content stream, and ReadFont decodes it in one pass. Each
 * field advances pos by its width, so the fields must appear in exactly this order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace TextureFontLib
{
    public class TextureFontReader : ContentTypeReader<TextureFontInfo>
    {
        protected override TextureFontInfo Read(ContentReader input, TextureFontInfo existingInstance)
        {
            var dataLength = input.ReadInt32();
            var data = input.ReadBytes(dataLength);

            return ReadFont(data);
        }

        public TextureFontInfo ReadFont(byte[] data)
        {
            var tfont = new TextureFontInfo();
            var pos = 0;

            // BitConverter reads in the machine's byte order.
            tfont.Version = BitConverter.ToInt32(data, pos);
            pos += 4;

            tfont.NameLength = BitConverter.ToInt32(data, pos);
            pos += 4;

            var chars = new Char[tfont.NameLength];

            for (var i = 0; i < tfont.NameLength; i++)
            {
                // Each name character is a single byte widened to char, so only values 0 to 255
                // can appear.
                chars[i] = (Char)data[pos];
                pos++;
            }

            tfont.Name = new string(chars);
            // Each flag takes one byte; any nonzero byte reads as true.
            tfont.Bold = BitConverter.ToBoolean(data, pos);
            pos++;

            tfont.Italic = BitConverter.ToBoolean(data, pos);
            pos++;

            tfont.PointSize = BitConverter.ToSingle(data, pos);
            pos += 4;

            tfont.LineSize = BitConverter.ToInt32(data, pos);
            pos += 4;

            tfont.HSpace = BitConverter.ToInt32(data, pos);
            pos += 4;

            tfont.VSpace = BitConverter.ToInt32(data, pos);
            pos += 4;

            tfont.CharNum = BitConverter.ToInt32(data, pos);
            pos += 4;

            tfont.Characters = new char[tfont.CharNum];

            for (var i = 0; i < tfont.CharNum; i++)
            {
                tfont.Characters[i] = (Char)data[pos];
                pos++;
            }

            tfont.Glyphs = new Dictionary<char, Glyph>();

            // Glyph records follow the character list in the same order, 20 bytes each: five Int32
            // values for X, Y, Width, Height and Advance. With CharNum 3 they fill 60 bytes. A
            // repeated character keeps its last record.
            foreach (var ch in tfont.Characters)
            {
                tfont.Glyphs[ch] = new Glyph(BitConverter.ToInt32(data, pos), BitConverter.ToInt32(data, pos + 4), BitConverter.ToInt32(data, pos + 8), BitConverter.ToInt32(data, pos + 12), BitConverter.ToInt32(data, pos + 16));
                pos += 20;
            }

            return tfont;
        }
    }
}
