// The start: does the engine's part for the game's scripts (see README).
using System;
using System.IO;
using UnityEngine;

public static class Program {
    /// <summary>dotnet run --project host -- [script] [--data DIR] [--seed N]</summary>
    public static int Main(string[] args) {
        string script = null, dataDir = Path.Combine(Environment.CurrentDirectory, "data");
        int seed = 1;
        for (int i = 0; i < args.Length; i++) {
            if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
            else if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
            else script = args[i];
        }

        Boot.Start(Path.GetFullPath(dataDir), seed);
        EngineHost.LoadScene((int)SceneType.Menu);
        Console.WriteLine("scene Menu loaded");

        // one command a line; # starts a comment; the end of the input quits too
        using (TextReader input = script != null ? new StreamReader(script) : Console.In) {
            string line;
            while ((line = input.ReadLine()) != null) {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                Commands.Run(line);
            }
        }
        Commands.Run("quit");
        return 0;
    }
}
