/*
 * Tests how TileTransition picks 4 of 16 corner pieces for a water tile from the grass in its 3 ×
 * 3 neighbourhood. Pick maps the pieces it returns back to their places in the list.
 */
using System.Linq;
using Indigo.Framework.Xna;
using LudumDare.Client;
using LudumDare.WorldState.Interface;
using Xunit;

namespace TheJoining.Tests
{
    [Collection("Game")]
    public class TileTransitionTests
    {
        // The pieces picked for a water tile whose 3 x 3 neighbours (row by row, 4 the tile itself) are grass at the cells given.
        static int[] Pick(params int[] grass)
        {
            SourceTexture texture = Helpers.Texture(1, 1);
            // Each piece is a separate SourceTexture over the same 1 × 1 region. SourceTexture
            // defines no equality of its own, so IndexOf finds each piece by reference.
            var textures = Enumerable.Range(0, 16).Select(i => new SourceTexture(texture, texture.Rectangle)).ToList();
            TileState[] tiles = Enumerable.Range(0, 9).Select(i => new TileState(grass.Contains(i) ? TileType.Grass : TileType.Water)).ToArray();

            SourceTexture[] picked = new TileTransition(TileType.Grass, textures).GetTextures(tiles);

            return picked == null ? null : picked.Select(piece => textures.IndexOf(piece)).ToArray();
        }

        [Fact]
        public void PicksCornerPiecesByTheGrassAround()
        {
            Assert.Equal(new[] { 4, 0, 1, 15 }, Pick(1, 3));
            Assert.Equal(new[] { 0, 0, 14, 15 }, Pick(1));
            Assert.Equal(new[] { 8, 13, 14, 15 }, Pick(0));
            // With no grass around, GetTextures gives null rather than four pieces.
            Assert.Null(Pick());
        }
    }
}
