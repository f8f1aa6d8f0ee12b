using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the Unity player's part. It sets the data folders, builds and serves the asset
/// bundles from this machine, registers the scenes, loads the first scene (Intro, or the one named
/// on the command line) and runs frames in real time while it reads typed commands, one a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        GameHost.Setup();
        GameHost.LoadFirstScene(args.Length > 0 ? args[0] : "Intro");

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        bool realTime = Environment.GetEnvironmentVariable("GAME_REALTIME") != "0";
        var clock = Stopwatch.StartNew();
        double nextFrame = 0;
        while (!EngineHost.QuitRequested)
        {
            if (lines.TryTake(out string command))
            {
                if (!GameHost.Execute(command, Console.Out, realTime))
                {
                    break;
                }
                continue;
            }
            if (lines.IsCompleted)
            {
                break;
            }
            if (realTime)
            {
                double wait = nextFrame - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                nextFrame = Math.Max(nextFrame + EngineHost.FrameTime, clock.Elapsed.TotalSeconds - 1);
            }
            EngineHost.Step();
        }
        return 0;
    }
}
