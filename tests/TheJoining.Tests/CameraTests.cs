/*
 * Tests Camera's mapping between tile coordinates and screen positions, how it follows an
 * IWorldView, and the depth it gives for drawing order. The local View class supplies the
 * whole-tile position and the fraction that UpdateFromView reads.
 */
using Indigo.Framework.Xna;
using LudumDare.Client;
using LudumDare.WorldState.Interface;
using Microsoft.Xna.Framework;
using Xunit;

namespace TheJoining.Tests
{
    [Collection("Game")]
    public class CameraTests
    {
        class View : IWorldView
        {
            public int WorldX { get; set; }
            public int WorldY { get; set; }
            public float FractionX { get; set; }
            public float FractionY { get; set; }
        }

        [Fact]
        public void ATileTransformedAndUntransformedIsTheSameTile()
        {
            var camera = new Camera(10, 20, 17, 13);
            camera.UpdateFromView(new View { WorldX = 10, WorldY = 20, FractionX = 0.25f, FractionY = 0.5f });

            Vector2 screen = camera.Transform(Helpers.Texture(Engine.TileSize, Engine.TileSize), 3, -2);

            // Transform gives the tile's top-left corner. One pixel in from it lies inside the
            // tile despite the fractional shift, so Untransform must give back (3, -2).
            Assert.Equal(new Vector2(3, -2), camera.Untransform((int)screen.X + 1, (int)screen.Y + 1));
        }

        [Fact]
        public void UpdateFromViewMovesToTheViewAndShiftsByItsFraction()
        {
            var camera = new Camera(0, 0, 17, 13);
            SourceTexture tile = Helpers.Texture(Engine.TileSize, Engine.TileSize);
            Vector2 before = camera.Transform(tile, 1, 1);

            camera.UpdateFromView(new View { WorldX = 7, WorldY = -3, FractionX = 0.5f, FractionY = 0.25f });

            Assert.Equal((7, -3), (camera.X, camera.Y));
            // Only the fraction moves the tile at (1, 1) on screen, by half a tile left and a
            // quarter up. The move to (7, -3) leaves it where it was.
            Assert.Equal(before - new Vector2(Engine.TileSize / 2, Engine.TileSize / 4), camera.Transform(tile, 1, 1));
        }

        [Fact]
        public void DepthGrowsDownTheScreen()
        {
            var camera = new Camera(0, 0, 17, 13);

            // Depth grows along a row with x, and every cell of row 4 comes after all of row 3.
            // With a view 17 wide, x 16 is the last cell of a row.
            Assert.True(camera.GetDepth(5, 3) < camera.GetDepth(6, 3));
            Assert.True(camera.GetDepth(16, 3) < camera.GetDepth(0, 4));
        }
    }
}
