// The start: builds the scenes, loads the title and plays the game from typed lines.
using System;

namespace Player
{
    static class Program
    {
        static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var game = new Game();
            var line = Console.ReadLine();
            // "net" lines typed before any other line take effect before the title loads.
            for (; line != null && line.Trim().StartsWith("net "); line = Console.ReadLine()) Console.Write(game.Execute(line));
            game.Start();
            while (line != null)
            {
                Console.Write(game.Execute(line));
                if (game.Quit) break;
                line = Console.ReadLine();
            }
        }
    }
}
