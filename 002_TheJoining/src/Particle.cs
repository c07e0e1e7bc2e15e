/*
 * Short-lived visual effects anchored at a world position. Each subclass overrides Update and
 * turns the seconds since creation into a progress value p clamped to 0..1. From p it sets scale,
 * tint, rotation and pixel offset, and it marks itself Expired once p reaches 1. UpdateAndDraw
 * runs Update and then draws, so every frame shows the state just computed for the given time.
 * Nothing here removes expired particles.
 */
using System;
using Indigo.Framework.Random;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LudumDare.Client
{
    public class Particle
    {
        protected int FWorldX;
        protected int FWorldY;
        protected TimeSpan FStart;
        protected Color FColor;
        protected SourceTexture FTexture;
        protected float FScale;
        protected float FRotation;
        protected float FOffX;
        protected float FOffY;

        /// <summary>
        /// Written only through the protected Expired setter.
        /// </summary>
        bool FExpired;

        public Particle(int worldX, int worldY, SourceTexture texture, TimeSpan now)
        {
            FWorldX = worldX;
            FWorldY = worldY;

            FColor = Color.White;

            FStart = now;

            FTexture = texture;

            FScale = 1f;
            FRotation = 0;
        }

        public void UpdateAndDraw(SpriteBatch batch, Camera camera, TimeSpan totalGameTime)
        {
            Update(totalGameTime);

            Draw(batch, camera);
        }

        /// <summary>
        /// The base version does nothing, so a plain Particle stays white at scale 1 and never
        /// expires.
        /// </summary>
        protected virtual void Update(TimeSpan totalGameTime) { }

        void Draw(SpriteBatch batch, Camera camera)
        {
            // The offsets are added after the camera transform, so they are measured in the
            // transformed space, not in world units.
            var pos = camera.TransformParticle(FWorldX, FWorldY) + new Vector2(FOffX, FOffY);

            // The origin is the texture's centre, so scale and rotation pivot there; integer
            // division rounds half-sizes down for odd dimensions.
            batch.Draw(FTexture, pos, null, FColor, FRotation, new Vector2(FTexture.Width / 2, FTexture.Height / 2), FScale, SpriteEffects.None, 0f);
        }

        public int X
        {
            get
            {
                return FWorldX;
            }
            set
            {
                FWorldX = value;
            }
        }
        public int Y
        {
            get
            {
                return FWorldY;
            }
            set
            {
                FWorldY = value;
            }
        }

        public bool Expired
        {
            get
            {
                return FExpired;
            }
            protected set
            {
                FExpired = value;
            }
        }
    }

    public class PingParticle : Particle
    {
        public PingParticle(int worldX, int worldY, SourceTexture texture, TimeSpan now)
            : base(worldX, worldY, texture, now)
        {
        }

        protected override void Update(TimeSpan totalGameTime)
        {
            // Example: 0.25 s after start gives p = 0.5, scale 0.5 and tint 1 - 0.25 = 0.75. From
            // 0.5 s on, p stays 1 and the particle expires. Multiplying Color.White scales all
            // four channels, alpha included.
            var p = (float)Math.Min(totalGameTime.TotalSeconds - FStart.TotalSeconds, 0.5) * 2;

            FScale = MathHelper.Lerp(1, 0, p);

            FColor = Color.White * (1 - (float)Math.Pow(MathHelper.Lerp(0, 1, p), 2));

            if (p >= 1)
            {
                Expired = true;
            }
        }
    }

    public class HeartParticle : Particle
    {
        int FStartOffX;
        int FStartOffY;
        float FSineOffset;

        public HeartParticle(int worldX, int worldY, int offX, int offY, SourceTexture texture, TimeSpan now)
            : base(worldX, worldY, texture, now)
        {
            FStartOffX = offX;
            FStartOffY = offY;

            var rnd = new MersenneTwister();

            // Adds random horizontal jitter of up to ±TileSize/4 (±12 px at 48) and a random sine
            // phase, so hearts created together separate.
            FStartOffX += (int)Math.Round(((rnd.NextDouble() * 2) - 1) * Engine.TileSize / 4d);

            FSineOffset = (float)(rnd.NextDouble() * Math.PI * 2);
        }

        protected override void Update(TimeSpan totalGameTime)
        {
            var p = (float)Math.Min(totalGameTime.TotalSeconds - FStart.TotalSeconds, 0.5) * 2;

            FScale = MathHelper.Lerp(1, 0.5f, p);

            FColor = Color.White * (1 - (float)Math.Pow(MathHelper.Lerp(0, 1, p), 2));

            // Sways ±20 px on a sine of elapsed seconds.
            FOffX = FStartOffX + ((float)Math.Sin(totalGameTime.TotalSeconds - FStart.TotalSeconds + FSineOffset) * 20);

            // Starts 1.5 tiles (72 px at 48) above the anchor and rises a further 40·p² px, for
            // example 10 px at p = 0.5.
            FOffY = FStartOffY - (Engine.TileSize * 1.5f) - ((float)Math.Pow(p, 2) * 40);

            if (p >= 1)
            {
                Expired = true;
            }
        }
    }

    public class GhostParticle : Particle
    {
        int FStartOffX;
        int FStartOffY;
        float FSineOffset;

        public GhostParticle(int worldX, int worldY, int offX, int offY, SourceTexture texture, TimeSpan now)
            : base(worldX, worldY, texture, now)
        {
            FStartOffX = offX;
            FStartOffY = offY;

            var rnd = new MersenneTwister();

            FStartOffX += (int)Math.Round(((rnd.NextDouble() * 2) - 1) * Engine.TileSize / 4d);

            FSineOffset = (float)(rnd.NextDouble() * Math.PI * 2);
        }

        protected override void Update(TimeSpan totalGameTime)
        {
            var p = (float)Math.Min(totalGameTime.TotalSeconds - FStart.TotalSeconds, 0.5) * 2;

            // Shrinks from double size to half size; unlike the heart, it has no 1.5-tile lift.
            FScale = MathHelper.Lerp(2, 0.5f, p);

            FColor = Color.White * (1 - (float)Math.Pow(MathHelper.Lerp(0, 1, p), 2));

            FOffX = FStartOffX + ((float)Math.Sin(totalGameTime.TotalSeconds - FStart.TotalSeconds + FSineOffset) * 20);

            FOffY = FStartOffY - ((float)Math.Pow(p, 2) * 40);

            if (p >= 1)
            {
                Expired = true;
            }
        }
    }

    public class ExplosionParticle : Particle
    {
        int FStartOffX;
        int FStartOffY;
        float FSineOffset;
        Vector2 FHeading;

        public ExplosionParticle(int worldX, int worldY, int offX, int offY, SourceTexture texture, TimeSpan now)
            : base(worldX, worldY, texture, now)
        {
            FStartOffX = offX;
            FStartOffY = offY;

            var rnd = new MersenneTwister();

            FStartOffX += (int)Math.Round(((rnd.NextDouble() * 2) - 1) * Engine.TileSize / 4d);

            FSineOffset = (float)(rnd.NextDouble() * Math.PI * 2);

            // A random unit heading, so each fragment drifts in its own direction.
            FHeading = new Vector2((float)(rnd.NextDouble() - 0.5), (float)(rnd.NextDouble() - 0.5));

            FHeading.Normalize();
        }

        protected override void Update(TimeSpan totalGameTime)
        {
            var p = (float)Math.Min(totalGameTime.TotalSeconds - FStart.TotalSeconds, 0.5) * 2;

            FScale = MathHelper.Lerp(1, 1.5f, p);

            FColor = Color.White * (1 - (float)Math.Pow(MathHelper.Lerp(0, 1, p), 2));

            // Rotation wobbles between -1 and 1 radian.
            FRotation = (float)Math.Sin(totalGameTime.TotalSeconds - FStart.TotalSeconds + FSineOffset);

            // Moves up to 30 px along the heading by the end of its life.
            FOffX = FStartOffX + MathHelper.Lerp(0, FHeading.X * 30, p);

            FOffY = FStartOffY + MathHelper.Lerp(0, FHeading.Y * 30, p);

            if (p >= 1)
            {
                Expired = true;
            }
        }
    }

    public class BulletParticle : Particle
    {
        int FStartOffX;
        int FStartOffY;
        float FSineOffset;
        Vector2 FHeading;

        /// <summary>
        /// The caller supplies the Random, and values are drawn in a fixed order: jitter, phase,
        /// heading X, heading Y.
        /// </summary>
        public BulletParticle(int worldX, int worldY, int offX, int offY, System.Random rnd, SourceTexture texture, TimeSpan now)
            : base(worldX, worldY, texture, now)
        {
            FStartOffX = offX;
            FStartOffY = offY;

            FStartOffX += (int)Math.Round(((rnd.NextDouble() * 2) - 1) * Engine.TileSize / 4d);

            FSineOffset = (float)(rnd.NextDouble() * Math.PI * 2);

            FHeading = new Vector2((float)(rnd.NextDouble() - 0.5), (float)(rnd.NextDouble() - 0.5));

            FHeading.Normalize();
        }

        protected override void Update(TimeSpan totalGameTime)
        {
            // Lives 0.25 s: p = min(elapsed, 0.25) × 4, so it reaches 1 four times faster than the
            // other particles. It does not fade and travels up to 80 px along its heading.
            var p = (float)Math.Min(totalGameTime.TotalSeconds - FStart.TotalSeconds, 0.25) * 4;

            FScale = 1;

            FOffX = FStartOffX + MathHelper.Lerp(0, FHeading.X * 80, p);

            FOffY = FStartOffY + MathHelper.Lerp(0, FHeading.Y * 80, p);

            if (p >= 1)
            {
                Expired = true;
            }
        }
    }
}
