using LudumDare.Client.Generator;

namespace LudumDare.Client
{
    static class Program
    {
        // The Joining [seed]: the world's seed, else a random one.
        static void Main(string[] args)
        {
            WorldGenerator generator = args.Length > 0 ? new WorldGenerator(int.Parse(args[0])) : new WorldGenerator();

            using (var game = new TheJoiningGame(generator))
            {
                game.Run();
            }
        }
    }
}
