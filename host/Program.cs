// The host: does Unity's part for Undead Tycoon. Starts the game on a device folder and reads the player's commands.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string dataDir = null;
        bool offline = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) { dataDir = args[++i]; }
            else if (args[i] == "--offline") { offline = true; }
        }
        if (dataDir == null)
        {
            Console.Error.WriteLine("usage: dotnet run --project host -- --data DIR [--offline]");
            return 2;
        }

        Game game = Game.Start(dataDir, offline);
        string line;
        while (!game.Ended && (line = Console.ReadLine()) != null)
        {
            Console.Write(game.Execute(line));
        }
        return 0;
    }
}
