// Stand-in for LibNoise.Xna (not available), written for this project: seeded gradient (Perlin)
// noise summed over 6 octaves (frequency 1, lacunarity 2, persistence 0.5).
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace LibNoise.Xna.Generator
{
    public class Perlin
    {
        /// <summary>
        /// This stub fixes the octave count, lacunarity and persistence as constants. LibNoise's
        /// Perlin exposes them, and Frequency, as settable properties, with these same defaults.
        /// </summary>
        const int OctaveCount = 6;
        const double Lacunarity = 2;
        const double Persistence = 0.5;

        int FSeed;
        int[] FPermutation;

        public Perlin()
        {
            Seed = 0;
        }

        public int Seed
        {
            get
            {
                return FSeed;
            }
            set
            {
                FSeed = value;

                // This stub builds a permutation shuffled by System.Random from the seed, so its
                // values for a given seed differ from LibNoise's.
                var rnd = new Random(value);
                var order = Enumerable.Range(0, 256).OrderBy(i => rnd.Next()).ToArray();

                FPermutation = order.Concat(order).ToArray();
            }
        }

        public double GetValue(Vector3 position)
        {
            double x = position.X, y = position.Y, z = position.Z;
            double value = 0, amplitude = 1;

            for (int octave = 0; octave < OctaveCount; octave++)
            {
                value += Noise(x, y, z) * amplitude;

                x *= Lacunarity;
                y *= Lacunarity;
                z *= Lacunarity;
                amplitude *= Persistence;
            }

            return value;
        }

        double Noise(double x, double y, double z)
        {
            int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y), zi = (int)Math.Floor(z);

            x -= xi;
            y -= yi;
            z -= zi;

            double u = Fade(x), v = Fade(y), w = Fade(z);
            int[] p = FPermutation;
            int a = p[xi & 255] + (yi & 255), b = p[(xi + 1) & 255] + (yi & 255);
            int aa = p[a] + (zi & 255), ab = p[a + 1] + (zi & 255), ba = p[b] + (zi & 255), bb = p[b + 1] + (zi & 255);

            return Lerp(w,
                Lerp(v, Lerp(u, Grad(p[aa], x, y, z), Grad(p[ba], x - 1, y, z)), Lerp(u, Grad(p[ab], x, y - 1, z), Grad(p[bb], x - 1, y - 1, z))),
                Lerp(v, Lerp(u, Grad(p[aa + 1], x, y, z - 1), Grad(p[ba + 1], x - 1, y, z - 1)), Lerp(u, Grad(p[ab + 1], x, y - 1, z - 1), Grad(p[bb + 1], x - 1, y - 1, z - 1))));
        }

        static double Fade(double t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        // One of twelve gradient directions, picked by the hash, dotted with the offset.
        static double Grad(int hash, double x, double y, double z)
        {
            int h = hash & 15;
            double u = h < 8 ? x : y;
            double v = h < 4 ? y : (h == 12 || h == 14 ? x : z);

            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }
    }
}
