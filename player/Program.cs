// The game's start: a console program that does the part Unity's player does (see GameStart).
// Usage: dotnet run --project player -- [frames] [--data <persistent data folder>]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = int.MaxValue;
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hiddenobjectgame");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (int.TryParse(args[i], out var n)) frames = n;
        }
        GameStart.Boot(data);
        while (!Host.QuitCalled && Host.FrameCount < frames)
            Host.RunFrame();
        Console.WriteLine("Frames run: " + Host.FrameCount + ", scene: " + Host.ActiveSceneName);
        return 0;
    }
}
