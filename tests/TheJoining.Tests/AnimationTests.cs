/*
 * Tests Animation.GetTexture on a blank sheet, checking the top-left of the frame it returns as
 * time, type and direction change, and what it writes back into EntityData. GetTexture keeps its
 * state between calls in the EntityData passed in, so each test starts from a new one and then
 * reuses it. All times are offsets from one fixed start.
 */
using System;
using LudumDare.Client;
using LudumDare.WorldState.Interface;
using Microsoft.Xna.Framework;
using Xunit;

namespace TheJoining.Tests
{
    [Collection("Game")]
    public class AnimationTests
    {
        static readonly TimeSpan Start = TimeSpan.FromSeconds(10);

        // Frames 32 x 48: one standing, two walking, two shooting; rows south, west, north, then south-west and north-west shots.
        static Animation Sheet(bool shootEight = false)
        {
            return new Animation(Helpers.Texture(5 * 32, 5 * 48), 32, 48, 1, 2, 2, shootEight);
        }

        static Point Frame(Animation animation, EntityData data, AnimationType type, Direction dir, double seconds)
        {
            // Only the top-left is kept: x / 32 is the frame column and y / 48 the row.
            return animation.GetTexture(data, type, dir, Start + TimeSpan.FromSeconds(seconds)).Rectangle.Location;
        }

        [Fact]
        public void WalkingAdvancesAFrameEveryFifthOfASecond()
        {
            Animation animation = Sheet();
            var data = new EntityData();

            // Walking uses columns 1 and 2 of the south row. Frame 1 holds at 0.15 s, frame 2
            // shows at 0.25 s, and at 0.45 s, two steps of 0.2 s, it has looped back to frame 1.
            Assert.Equal(new Point(32, 0), Frame(animation, data, AnimationType.Walk, Direction.South, 0));
            Assert.Equal(new Point(32, 0), Frame(animation, data, AnimationType.Walk, Direction.South, 0.15));
            Assert.Equal(new Point(64, 0), Frame(animation, data, AnimationType.Walk, Direction.South, 0.25));
            Assert.Equal(new Point(32, 0), Frame(animation, data, AnimationType.Walk, Direction.South, 0.45));
        }

        [Fact]
        public void AShotReturnsToStandingAfterItsFrames()
        {
            Animation animation = Sheet();
            var data = new EntityData();

            // A north shot uses row 2 (y 96) and columns 3 and 4 (x 96 and 128).
            Assert.Equal(new Point(96, 96), Frame(animation, data, AnimationType.Shoot, Direction.North, 0));
            Assert.Equal(new Point(128, 96), Frame(animation, data, AnimationType.Shoot, Direction.North, 0.15));
            // At 0.25 s the two shot frames are over, so GetTexture itself switches data.Anim to
            // Stand. A following Stand with Center then keeps the north row.
            Frame(animation, data, AnimationType.Shoot, Direction.North, 0.25);

            Assert.Equal(AnimationType.Stand, data.Anim);
            Assert.Equal(new Point(0, 96), Frame(animation, data, AnimationType.Stand, Direction.Center, 0.3));
        }

        [Fact]
        public void ADiagonalWalkKeepsACardinalDirection()
        {
            Animation animation = Sheet();
            var data = new EntityData();

            Frame(animation, data, AnimationType.Walk, Direction.West, 0);
            // SouthWest after West keeps the west row (y 48). SouthEast shares no part with West,
            // so it falls to south (y 0) and LastDir follows.
            Assert.Equal(48, Frame(animation, data, AnimationType.Walk, Direction.SouthWest, 0.1).Y);
            Assert.Equal(Direction.West, data.LastDir);

            Assert.Equal(0, Frame(animation, data, AnimationType.Walk, Direction.SouthEast, 0.1).Y);
            Assert.Equal(Direction.South, data.LastDir);
        }

        [Fact]
        public void WithShootEightADiagonalShotHasItsOwnFrames()
        {
            // With shootEight, SouthWest uses row 3 (y 144) and NorthEast row 4 (y 192). Without
            // it, a SouthWest shot uses the south row.
            Assert.Equal(new Point(96, 144), Frame(Sheet(true), new EntityData(), AnimationType.Shoot, Direction.SouthWest, 0));
            Assert.Equal(new Point(96, 192), Frame(Sheet(true), new EntityData(), AnimationType.Shoot, Direction.NorthEast, 0));
            Assert.Equal(new Point(96, 0), Frame(Sheet(), new EntityData(), AnimationType.Shoot, Direction.SouthWest, 0));
        }
    }
}
