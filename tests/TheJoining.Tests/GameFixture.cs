using System;
using System.Collections.Generic;
using System.Linq;
using Indigo.Framework.Xna;
using LudumDare.Client;
using LudumDare.Client.Generator;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TextureFontLib;
using Xunit;

namespace TheJoining.Tests
{
    // One game for the whole run: the start's own Game, run for a frame, gives the GraphicsDevice, content and Engine state.
    public class GameFixture : IDisposable
    {
        /// <summary>
        /// Shared so tests can make a fresh generator that rebuilds the same chunks the game made.
        /// </summary>
        public const int Seed = 1234;

        public GameFixture()
        {
            Game = new TheJoiningGame(new WorldGenerator(Seed));
            Game.RunOneFrame();
        }

        public TheJoiningGame Game { get; }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    /// <summary>
    /// The name must match every [Collection("Game")]. xUnit makes one GameFixture for all of those
    /// classes and never runs them in parallel, so the static Engine state is not raced.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    static class Helpers
    {
        public const string FontName = "Bitstream Vera Sans";

        // A font whose glyphs are all 10 wide, lines 10 high: no texture, for measuring only.
        public static TextureFont FixedFont(int advance = 10)
        {
            // Only these 28 characters get a glyph, each built from advance. Any other character
            // has no entry.
            var glyphs = " abcdefghijklmnopqrstuvwxyz?".ToDictionary(c => c, c => new Glyph(0, 0, advance, 10, advance));

            // The null texture is for measuring only. PointSize 12 matches the sizes the tests
            // pass, so widths come out unscaled.
            return new TextureFont(new TextureFontInfo { LineSize = 10, PointSize = 12, Glyphs = glyphs }, null);
        }

        public static SourceTexture Texture(int width, int height)
        {
            return new SourceTexture(new Texture2D(Engine.GraphicsDevice, width, height));
        }

        // Draws into a transparent render target and reads it back.
        public static Color[] Render(int width, int height, Action<SpriteBatch> draw)
        {
            GraphicsDevice device = Engine.GraphicsDevice;

            using (var target = new RenderTarget2D(device, width, height))
            using (var batch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                // Start from fully transparent so DrawnWidth's alpha test sees only what draw put
                // there.
                device.Clear(Color.Transparent);
                batch.Begin();
                draw(batch);
                batch.End();
                // Put the back buffer back, so later drawing does not go into a target that is
                // about to be disposed.
                device.SetRenderTarget(null);

                var data = new Color[width * height];
                target.GetData(data);
                return data;
            }
        }

        // One past the rightmost column that holds a drawn pixel.
        public static int DrawnWidth(Color[] pixels, int width)
        {
            // Pixels are row-major, so i % width is the column. A lit pixel in column 37 gives 38,
            // and an all-transparent image gives 0.
            return pixels.Select((c, i) => c.A > 0 ? i % width + 1 : 0).Max();
        }
    }
}
