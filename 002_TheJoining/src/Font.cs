/*
 * Groups up to four TextureFont faces of one family and measures or draws text at any point size
 * by scaling each face's pixel measures. The static helpers look a family up by name through
 * Engine.GetFont and hand the work to an instance. Each instance method first picks a face,
 * falling back to regular, and then multiplies by size over that face's own point size. For
 * example, a face of point size 12 that measures 40 wide gives 80 at size 24.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TextureFontLib;

namespace LudumDare.Client
{
    public class Font
    {
        TextureFont FRegular;
        TextureFont FBold;
        TextureFont FItalic;
        TextureFont FBoldItalic;

        public Font(string name, TextureFont regular, TextureFont bold, TextureFont italic, TextureFont boldItalic)
        {
            FRegular = regular;
            FBold = bold;
            FItalic = italic;
            FBoldItalic = boldItalic;
        }

        public static float GetDefaultSize(string fontName)
        {
            // At this size GetScale gives 1, so widths and line sizes come out exactly as the
            // regular face reports them.
            return Engine.GetFont(fontName).Regular.FontInfo.PointSize;
        }

        public static int GetLineSize(string fontName, float size, bool bold, bool italic)
        {
            return Engine.GetFont(fontName).GetLineSize(size, bold, italic);
        }

        public static int CalcWidth(string fontName, string text, float size, bool bold, bool italic)
        {
            return Engine.GetFont(fontName).CalcWidth(text, size, bold, italic);
        }

        public static void DrawString(SpriteBatch batch, string fontName, string text, float size, int x, int y, Color color, bool bold, bool italic)
        {
            TextureFont face = Engine.GetFont(fontName).GetFace(bold, italic);

            // The scale is taken from the chosen face, not the regular one, so a face made at
            // another point size still draws at the asked size.
            face.DrawString(batch, text, x, y, color, scale: GetScale(face, size));
        }

        public int CalcWidth(string text, float size, bool bold, bool italic)
        {
            TextureFont face = GetFace(bold, italic);

            // Rounding comes after scaling. A width of 45 at size 6 on a 12-point face gives 22.5,
            // which Math.Round's default to-even rule turns into 22.
            return (int)Math.Round(face.CalcWidth(text) * GetScale(face, size));
        }

        public int GetLineSize(float size, bool bold, bool italic)
        {
            TextureFont face = GetFace(bold, italic);

            return (int)Math.Round(face.LineSize * GetScale(face, size));
        }

        // The face asked for, or the regular one where that face was not found.
        TextureFont GetFace(bool bold, bool italic)
        {
            // Both flags give bold italic, one flag gives that face alone, and neither gives
            // regular.
            TextureFont face = bold ? (italic ? FBoldItalic : FBold) : (italic ? FItalic : FRegular);

            // A missing bold italic falls back to regular even when plain bold exists.
            return face ?? FRegular;
        }

        static float GetScale(TextureFont face, float size)
        {
            // A size of 0 gives 0, and with it zero widths and line sizes.
            return size / face.FontInfo.PointSize;
        }

        public TextureFont Regular
        {
            get
            {
                return FRegular;
            }
        }
    }
}
