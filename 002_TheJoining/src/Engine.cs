/*
 * Static store for client-wide values and services: fixed tile and screen sizes, the content
 * manager, the current time, text input, the cursor, fonts and the Game instance. Content, Now and
 * GameManager are set by outside code and read by other classes. GraphicsDevice reads through
 * GameManager, so GameManager must be assigned before that property is read. LocateAsset and
 * LoadFont both depend on Content being set. Padding is a small value type that holds four edge
 * sizes.
 */
using System;
using System.IO;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TextureFontLib;

namespace LudumDare.Client
{
    static class Engine
    {
        /// <summary>
        /// Other classes read this through TileSize; the particles, for example, scatter by
        /// TileSize / 4, which is 12 px here.
        /// </summary>
        static int tileSize = 48;

        static int screenWidth = 800;
        static int screenHeight = 600;

        public static int TileSize
        {
            get
            {
                return tileSize;
            }
        }

        public static int ScreenWidth
        {
            get
            {
                return screenWidth;
            }
        }

        public static int ScreenHeight
        {
            get
            {
                return screenHeight;
            }
        }

        static ContentManager content;

        public static ContentManager Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }

        /// <summary>
        /// Holds whatever time outside code last assigned; nothing here advances it.
        /// </summary>
        static TimeSpan now;

        public static TimeSpan Now
        {
            get
            {
                return now;
            }
            set
            {
                now = value;
            }
        }

        public static bool IsActive
        {
            get;
            set;
        }

        static TextInput textInput;

        public static TextInput TextInput
        {
            get
            {
                return textInput;
            }
            set
            {
                textInput = value;
            }
        }

        /// <summary>
        /// Throws a NullReferenceException if GameManager has not been assigned.
        /// </summary>
        public static GraphicsDevice GraphicsDevice
        {
            get
            {
                return GameManager.GraphicsDevice;
            }
        }

        public static TimeSpan DoubleClickTime
        {
            get
            {
                return TimeSpan.FromMilliseconds(500);
            }
        }

        public static Point Cursor
        {
            get;
            set;
        }

        public static Font DefaultFont
        {
            get;
            set;
        }

        static Game FGameManager;

        public static Game GameManager
        {
            get
            {
                return FGameManager;
            }
            set
            {
                FGameManager = value;
            }
        }

        /// <summary>
        /// The name is ignored, so every caller gets DefaultFont, which stays null until something
        /// sets it.
        /// </summary>
        public static Font GetFont(string name)
        {
            return DefaultFont;
        }

        /// <summary>
        /// Asset names use backslashes and are rewritten to the platform separator. The check looks
        /// for the compiled .xnb under the app base directory and Content.RootDirectory. Example:
        /// root "Content" and name "fontinfo\\Arial" become
        /// BaseDirectory/Content/fontinfo/Arial.xnb.
        /// </summary>
        public static bool LocateAsset(string name)
        {
            if (File.Exists(Path.Combine(AppContext.BaseDirectory, Content.RootDirectory, name.Replace('\\', Path.DirectorySeparatorChar) + ".xnb")))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each style is tried through its info asset, adding " bold", " italic" or " bolditalic"
        /// to the name. Only the info asset's existence is tested; the texture with the same suffix
        /// is then loaded next to it. Styles that are not found are passed to Font as null.
        /// </summary>
        public static Font LoadFont(string name)
        {
            string infoPath = "fontinfo\\" + name;

            string texturePath = "fonttextures\\" + name;

            TextureFont regular = null;

            TextureFont bold = null;

            TextureFont italic = null;

            TextureFont boldItalic = null;

            if (LocateAsset(infoPath))
            {
                regular = new TextureFont(Content.Load<TextureFontInfo>(infoPath), Content.Load<Texture2D>(texturePath));
            }

            if (LocateAsset(infoPath + " bold"))
            {
                bold = new TextureFont(Content.Load<TextureFontInfo>(infoPath + " bold"), Content.Load<Texture2D>(texturePath + " bold"));
            }

            if (LocateAsset(infoPath + " italic"))
            {
                italic = new TextureFont(Content.Load<TextureFontInfo>(infoPath + " italic"), Content.Load<Texture2D>(texturePath + " italic"));
            }

            if (LocateAsset(infoPath + " bolditalic"))
            {
                boldItalic = new TextureFont(Content.Load<TextureFontInfo>(infoPath + " bolditalic"), Content.Load<Texture2D>(texturePath + " bolditalic"));
            }

            Font font = new Font(name, regular, bold, italic, boldItalic);

            return font;
        }
    }

    public struct Padding
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Padding(int padding) : this(padding, padding, padding, padding) { }

        /// <summary>
        /// Splits a total padding per axis with floor on the left/top and ceiling on the
        /// right/bottom. Example: Padding(5, 3) gives Left 2, Right 3, Top 1 and Bottom 2. X and Y
        /// then return 5 and 3 again.
        /// </summary>
        public Padding(int x, int y) {
            Left = (int)Math.Floor((double)x / 2);
            Top = (int)Math.Floor((double)y / 2);
            Right = (int)Math.Ceiling((double)x / 2);
            Bottom = (int)Math.Ceiling((double)y / 2);
        }

        public Padding(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Total horizontal padding, not a position.
        /// </summary>
        public int X
        {
            get
            {
                return Left + Right;
            }
        }

        public int Y
        {
            get
            {
                return Top + Bottom;
            }
        }

        public override string ToString()
        {
            return string.Format("{{Left:{0} Top:{1} Right:{2} Bottom:{3}}}", Left, Top, Right, Bottom);
        }
    }
}
