/*
 * Converts between tile positions and screen pixels for a view centred on the screen.
 * UpdateFromView stores the view's whole-tile position and its sub-tile fraction in pixels.
 * Transform, TransformParticle and Untransform subtract that pixel fraction so drawing scrolls
 * smoothly between tiles. GetDepth turns a tile position into a 0–1 sort value that grows row by
 * row.
 */
using System;

using Indigo.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TextureFontLib;
using LudumDare.WorldState.Interface;

namespace LudumDare.Client
{
    public class Camera
    {
        int FCamX;
        int FCamY;
        /// <summary>
        /// Sub-tile scroll in pixels, set by UpdateFromView.
        /// </summary>
        int FOffsetX;
        int FOffsetY;
        int FViewWidth;
        int FViewHeight;

        public Camera(int tileX, int tileY, int viewWidth, int viewHeight)
        {
            FCamX = tileX;
            FCamY = tileY;
            FViewWidth = viewWidth;
            FViewHeight = viewHeight;
        }

        /// <summary>
        /// Top-left pixel of the tile drawn at screen centre; with an 800 by 600 screen and
        /// 32-pixel tiles this is (384, 284).
        /// </summary>
        public Vector2 GetCenter()
        {
            var centerPos = new Vector2(Engine.ScreenWidth / 2, Engine.ScreenHeight / 2);
    
            centerPos -= new Vector2(Engine.TileSize / 2, Engine.TileSize / 2);
            return centerPos;
        }

        public Vector2 Transform(SourceTexture texture)
        {
            // Skips the scroll fraction, so the texture stays fixed on the centre tile.
            return Transform(texture, 0, 0, 0, 0, false);
        }

        /// <summary>
        /// tileX and tileY are relative to the camera tile, since FCamX/FCamY are not subtracted
        /// here. The texture is centred horizontally on the tile, and one taller than a tile is
        /// raised by the excess height so its bottom sits on the tile. offX and offY are in tiles.
        /// </summary>
        public Vector2 Transform(SourceTexture texture, int tileX, int tileY, float offX = 0, float offY = 0, bool addFractions = true)
        {
            Vector2 centerPos = GetCenter() + new Vector2(tileX * Engine.TileSize + Engine.TileSize / 2, tileY * Engine.TileSize);
            
            if (addFractions)
            {
                centerPos -= new Vector2(FOffsetX, FOffsetY);
            }

            centerPos.X -= texture.Width / 2;
            centerPos.Y -= Math.Max(texture.Height - Engine.TileSize, 0);
            centerPos += new Vector2(offX * Engine.TileSize, offY * Engine.TileSize);

            return centerPos;
        }

        /// <summary>
        /// Takes world coordinates and returns the pixel centre of that tile.
        /// </summary>
        public Vector2 TransformParticle(int worldX, int worldY)
        {
            int tileX = worldX - FCamX;
            int tileY = worldY - FCamY;

            Vector2 centerPos = GetCenter() + new Vector2(tileX * Engine.TileSize, tileY * Engine.TileSize);
            centerPos += new Vector2(Engine.TileSize / 2, Engine.TileSize / 2);
            centerPos -= new Vector2(FOffsetX, FOffsetY);
            return centerPos;
        }

        /// <summary>
        /// Returns a tile offset relative to the camera, not a world position. Floor makes pixels
        /// left of or above the centre tile negative.
        /// </summary>
        public Vector2 Untransform(int screenX, int screenY)
        {
            Vector2 transformedPos = GetCenter();
            transformedPos -= new Vector2(FOffsetX, FOffsetY);
            return new Vector2((int)Math.Floor((screenX-transformedPos.X)/Engine.TileSize),
                               (int)Math.Floor((screenY-transformedPos.Y)/Engine.TileSize));
        }

        /// <summary>
        /// With a 10 by 8 view and 32-pixel tiles, tile (2,1) gives (32*320 + 64) / 81920 ≈ 0.126.
        /// Tiles outside the view are clamped to 0 or 1.
        /// </summary>
        public float GetDepth(int tileX, int tileY)
        {
            int totalWidth = FViewWidth * Engine.TileSize;
            int totalHeight = FViewHeight * Engine.TileSize;

            long yFactor = tileY * Engine.TileSize * totalWidth;

            long screenCoord = tileX * Engine.TileSize + yFactor;
            
            long screenArea = totalWidth * totalHeight;

            return MathHelper.Clamp((float)screenCoord / screenArea, 0.0f, 1.0f);
        }

        public void UpdateFromView(IWorldView view)
        {
            // A FractionX of 0.5 with 32-pixel tiles gives 16 pixels.
            FOffsetX = (int)Math.Round(view.FractionX * Engine.TileSize);
            FOffsetY = (int)Math.Round(view.FractionY * Engine.TileSize);

            FCamX = view.WorldX;
            FCamY = view.WorldY;
        }

        public int X
        {
            get
            {
                return FCamX;
            }
            set
            {
                FCamX = value;
            }
        }

        public int Y
        {
            get
            {
                return FCamY;
            }
            set
            {
                FCamY = value;
            }
        }


        public int Width
        {
            get
            {
                return FViewWidth;
            }
            set
            {
                FViewWidth = value;
            }
        }

        public int Height
        {
            get
            {
                return FViewHeight;
            }
            set
            {
                FViewHeight = value;
            }
        }
    }
}
