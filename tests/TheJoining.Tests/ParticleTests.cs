/*
 * Checks that each particle kind stays alive until its lifetime has passed from its start: 0.5 s
 * for most kinds, 0.25 s for a bullet. The calls run inside Render because drawing needs a
 * SpriteBatch that has begun.
 */
using System;
using Indigo.Framework.Xna;
using LudumDare.Client;
using Xunit;

namespace TheJoining.Tests
{
    [Collection("Game")]
    public class ParticleTests
    {
        [Fact]
        public void EachKindExpiresAfterItsTimeAndNotBefore()
        {
            SourceTexture texture = Helpers.Texture(4, 4);
            var camera = new Camera(0, 0, 17, 13);
            var start = TimeSpan.FromSeconds(5);
            var particles = new (Particle, double)[]
            {
                (new PingParticle(1, 2, texture, start), 0.5),
                (new HeartParticle(1, 2, 0, 0, texture, start), 0.5),
                (new GhostParticle(1, 2, 0, 0, texture, start), 0.5),
                (new ExplosionParticle(1, 2, 0, 0, texture, start), 0.5),
                (new BulletParticle(1, 2, 0, 0, new Random(1), texture, start), 0.25)
            };

            Helpers.Render(8, 8, batch =>
            {
                foreach (var (particle, life) in particles)
                {
                    // 0.01 s before the end the particle is still alive, and exactly at the end it
                    // has expired, so the boundary itself counts as expired.
                    particle.UpdateAndDraw(batch, camera, start + TimeSpan.FromSeconds(life - 0.01));
                    Assert.False(particle.Expired);

                    particle.UpdateAndDraw(batch, camera, start + TimeSpan.FromSeconds(life));
                    Assert.True(particle.Expired);
                }
            });
        }
    }
}
