// Stand-in for the maker's Indigo.Framework.Random (not available), written for this project:
// the Mersenne Twister is MathNet.Numerics' own behind System.Random; SeedGenerator mixes a world seed with a chunk id.
namespace Indigo.Framework.Random
{
    // A System.Random drawing from MathNet's generator, so that Next keeps System.Random's rules (Next(0) is 0).
    public class MersenneTwister : System.Random
    {
        MathNet.Numerics.Random.MersenneTwister FSource;

        public MersenneTwister()
        {
            FSource = new MathNet.Numerics.Random.MersenneTwister();
        }

        public MersenneTwister(int seed)
        {
            FSource = new MathNet.Numerics.Random.MersenneTwister(seed);
        }

        protected override double Sample()
        {
            return FSource.NextDouble();
        }

        public override int Next()
        {
            return FSource.Next();
        }
    }

    public static class SeedGenerator
    {
        public static int GetSeed(int seed, long id)
        {
            return unchecked((int)Mix((ulong)id + Mix((uint)seed)));
        }

        // SplitMix64's finalizer: neighbouring inputs give unrelated outputs.
        static ulong Mix(ulong z)
        {
            unchecked
            {
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
                return z ^ (z >> 31);
            }
        }
    }
}
