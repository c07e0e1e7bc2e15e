/*
 * Checks that the shared fixture's single frame loaded the default font and made the chunk at (0,
 * 0). That chunk must match one made by a new generator with the same seed, which holds only if
 * generation depends on the seed alone.
 */
using LudumDare.Client;
using LudumDare.Client.Generator;
using Microsoft.Xna.Framework;
using Xunit;

namespace TheJoining.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture FFixture;

        public StartTests(GameFixture fixture)
        {
            FFixture = fixture;
        }

        [Fact]
        public void AFrameLoadsTheDefaultFontAndMakesTheChunkUnderThePlayer()
        {
            Assert.NotNull(Engine.DefaultFont.Regular);

            Chunk chunk = FFixture.Game.Chunks[new Point(0, 0)];
            Chunk expected = new WorldGenerator(GameFixture.Seed).GetChunk(0, 0);
            // Two cells are compared as samples, not the whole chunk.
            Assert.Equal(expected[5, 7].Type, chunk[5, 7].Type);
            Assert.Equal(expected[40, 33].Type, chunk[40, 33].Type);
        }
    }
}
