/*
 * Checks that world generation is repeatable for a given seed and chunk. It also checks a chunk's
 * tiles against buildings rebuilt from the same random stream: section edges are walls except at
 * doors, section interiors are floor, and every other tile is grass or water. The second test
 * replays the generator's draws with its own MersenneTwister seeded through SeedGenerator, so it
 * must consume values in the same order.
 */
using System.Linq;
using Indigo.Framework.Random;
using LudumDare.Client.Generator;
using LudumDare.WorldState.Interface;
using Microsoft.Xna.Framework;
using Xunit;

namespace TheJoining.Tests
{
    public class WorldGeneratorTests
    {
        /// <summary>
        /// Flattens a chunk row by row: index i maps to x = i % ChunkSize and y = i / ChunkSize, so
        /// i = ChunkSize + 1 is tile (1, 1).
        /// </summary>
        static TileType[] Tiles(Chunk chunk)
        {
            return Enumerable.Range(0, WorldGenerator.ChunkSize * WorldGenerator.ChunkSize).Select(i => chunk[i % WorldGenerator.ChunkSize, i / WorldGenerator.ChunkSize].Type).ToArray();
        }

        [Fact]
        public void TheSameSeedAndChunkGiveTheSameTiles()
        {
            var generator = new WorldGenerator(GameFixture.Seed);

            Assert.Equal(Tiles(generator.GetChunk(2, -1)), Tiles(new WorldGenerator(GameFixture.Seed).GetChunk(2, -1)));
            // A neighbouring chunk must differ, so this fails if the generator ignores chunk
            // coordinates.
            Assert.NotEqual(Tiles(generator.GetChunk(2, -1)), Tiles(generator.GetChunk(3, -1)));
        }

        [Fact]
        public void BuildingsHaveWallEdgesDoorsAndFloorsAndTheRestIsGrassOrWater()
        {
            Chunk chunk = new WorldGenerator(GameFixture.Seed).GetChunk(1, 0);
            // The generator's own draws for chunk (1, 0), whose id is 1: one building a quarter.
            var rnd = new MersenneTwister(SeedGenerator.GetSeed(GameFixture.Seed, 1));
            var inside = new bool[WorldGenerator.ChunkSize, WorldGenerator.ChunkSize];
            int half = WorldGenerator.ChunkSize / 2;

            for (int i = 0; i < 4; i++)
            {
                // Quarter i starts at x = i % 2 * half, y = i / 2 * half, so i = 3 gives (half,
                // half). The section count is drawn before the Building constructor draws
                // anything.
                var building = new Building(rnd, rnd.Next(1, 4), i % 2 * half, i / 2 * half, half, half, 11);

                foreach (Section section in building.Sections)
                {
                    Rectangle r = section.Rectangle;

                    for (int x = r.Left; x < r.Right; x++)
                    {
                        for (int y = r.Top; y < r.Bottom; y++)
                        {
                            bool edge = x == r.Left || y == r.Top || x == r.Right - 1 || y == r.Bottom - 1;
                            bool wall = edge && !building.Doors.Contains(new Point(x, y));

                            Assert.Equal(wall ? TileType.Wall : TileType.Floor, chunk[x, y].Type);
                            inside[x, y] = true;
                        }
                    }
                }
            }

            for (int x = 0; x < WorldGenerator.ChunkSize; x++)
            {
                for (int y = 0; y < WorldGenerator.ChunkSize; y++)
                {
                    // Tiles that no section covered must be grass or water.
                    Assert.True(inside[x, y] || chunk[x, y].Type == TileType.Grass || chunk[x, y].Type == TileType.Water);
                }
            }

            Assert.Contains(TileType.Wall, Tiles(chunk));
            Assert.Contains(TileType.Water, Tiles(chunk));
        }
    }
}
