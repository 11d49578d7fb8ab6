using System;
using System.IO;
using System.Reflection;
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

    // Ends whatever runs and clears the engine, the server stand-in's pending answers and the game's statics that a
    // new process would not have (the scene left for the loader, the server's news, the offer manager, touch handlers of a popup left open); the data folder stays.
    public static void Restart()
    {
        Engine.Reset();
        GameSparksServerStandIn.Reset();
        SessionDataManager.Instance?.newsItems.Clear();
        foreach (string field in new[] { "sceneNameToLoad", "sceneArguments", "_currentSceneName" })
            typeof(SceneManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(OfferManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string field in new[] { "On_TouchStart", "On_TouchDown", "On_TouchUp" })
            typeof(EasyTouch).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public static void Start(float seconds = 0.5f)
    {
        Program.Start();
        Engine.Run(seconds);
    }

    // A button's attraction glow turned on, off, then on again at once, off and on, with a second of game time between.
    public static void ToggleAttractionAnimation(Button button)
    {
        button.SetAttractionAnimation(true);
        Engine.Run(1f);
        button.SetAttractionAnimation(false);
        Engine.Run(1f);
        button.SetAttractionAnimation(true);
        button.SetAttractionAnimation(false);
        button.SetAttractionAnimation(true);
        Engine.Run(1f);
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
