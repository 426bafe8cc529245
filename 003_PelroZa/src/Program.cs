/*
 * Creates the game engine, runs it, and disposes it on exit.
 */
namespace PelroZa
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (Engine game = new Engine())
            {
                game.Run();
            }
        }
    }
}
