/*
 * Checks that MiniMap turns a generated chunk into a texture with one pixel per tile, whose colour
 * is the entry in the given list at the tile's Index.
 */
using System.Collections.Generic;
using LudumDare.Client;
using LudumDare.Client.Generator;
using Microsoft.Xna.Framework;
using Xunit;

namespace TheJoining.Tests
{
    [Collection("Game")]
    public class MiniMapTests
    {
        [Fact]
        public void EachPixelHasTheColourOfItsTilesType()
        {
            var colors = new List<Color> { Color.Green, Color.Brown, Color.Blue, Color.Beige, Color.Gray };
            Chunk chunk = new WorldGenerator(GameFixture.Seed).GetChunk(0, 0);

            var texture = new MiniMap(colors).GenerateFromChunk(Engine.GraphicsDevice, chunk).Texture;
            var pixels = new Color[texture.Width * texture.Height];
            texture.GetData(pixels);

            Assert.Equal((chunk.Width, chunk.Height), (texture.Width, texture.Height));
            for (int i = 0; i < pixels.Length; i++)
            {
                // Pixels are read row by row, so in a chunk 10 wide, pixel 23 is tile (3, 2).
                Assert.Equal(colors[chunk[i % chunk.Width, i / chunk.Width].Index], pixels[i]);
            }
        }
    }
}
