/*
 * Holds the player's position in tiles as floats and splits it into the floored whole tile and the
 * offset inside it: for X = -1.25, WorldX is -2 and FractionX is 0.75, so the fraction always lies
 * in [0, 1).
 */
using System;
using LudumDare.WorldState.Interface;

namespace LudumDare.Client
{
    // The player's place in the world, in tiles; the camera follows it.
    class PlayerView : IWorldView
    {
        public PlayerView(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public int WorldX
        {
            get { return (int)Math.Floor(X); }
        }

        public int WorldY
        {
            get { return (int)Math.Floor(Y); }
        }

        public float FractionX
        {
            get { return X - WorldX; }
        }

        public float FractionY
        {
            get { return Y - WorldY; }
        }
    }
}
