using System;

namespace Convextrix
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (GameRoot game = new GameRoot())
            {
                game.Run();
            }
        }
    }
}
