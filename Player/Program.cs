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
            game.Start();
            string line;
            while (!game.Quit && (line = Console.ReadLine()) != null)
            {
                Console.Write(game.Execute(line));
            }
        }
    }
}
