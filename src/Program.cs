using System;

namespace Bakalarska_prace___Pac_man
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThreadAttribute]

        static void Main()
        {
            // Run blocks until the game exits; the using block then disposes it.
            using (GameCore game = new GameCore())
            {
                game.Run();
            }
        }
    }
}
