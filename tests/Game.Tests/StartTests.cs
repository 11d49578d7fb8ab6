/*
 * Runs the game's entry point on a temporary command file and checks its printed output and how
 * far game time moved. RunStart writes the commands, captures everything Main prints, and deletes
 * the file even when Main throws.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    // Runs the start on a command file, as `mono Game.exe commands.txt` does, and returns what it printed.
    public static string RunStart(params string[] commands)
    {
        GameRun.Fresh();
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, commands);
        try {
            return GameRun.Capture(() => Program.Main(new[] { file }));
        } finally {
            File.Delete(file);
        }
    }

    [Fact]
    public void CommandFileRunsFramesDumpsTheScreenAndSkipsAnUnknownCommand()
    {
        // The run stops at "quit", so the later "wait 5" never plays and game time stays near the
        // 2 seconds from "wait 2".
        string output = RunStart("wait 2", "jump 3", "dump", "quit", "wait 5");
        Assert.Contains("Unknown command: jump 3", output);
        Assert.Contains("--- screen", output);
        Assert.InRange(Time.time, 2f, 2.2f);
        Assert.DoesNotContain("HOTween", output);
    }
}
