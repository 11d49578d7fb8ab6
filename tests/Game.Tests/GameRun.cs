using System;
using System.IO;
using UnityEngine;

// Starts the program as `mono Game.exe` does, in a data folder of the test's own.
public static class GameRun
{
    public static string dataDir;

    public static void Fresh()
    {
        dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Restart();
    }

    // Ends whatever runs and clears the engine and the server stand-in's pending answers; the data folder stays.
    public static void Restart()
    {
        Engine.Reset();
        GameSparksServerStandIn.Reset();
    }

    public static void Start(float seconds = 0.5f)
    {
        Program.Start();
        Engine.Run(seconds);
    }

    public static string Capture(Action run)
    {
        TextWriter old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { run(); } finally { Console.SetOut(old); }
        return output.ToString();
    }
}
