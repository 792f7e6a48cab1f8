using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game and reads typed commands from stdin, or from the file given as argument:
/// frames N, tap, key NAME, press NAME, pad [INPUT], pause, resume, open URL, screen, quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        HostScene.Load();
        bool started = false;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            string argument = words.Length > 1 ? words[1] : null;
            // The first frame starts the game; a pad plugged in before it is there at the start.
            if (!started && line.Trim() != "pad")
            {
                HostScene.RunFrames(1);
                started = true;
            }
            switch (words[0])
            {
                case "frames":
                    HostScene.RunFrames(int.Parse(argument));
                    break;
                case "tap":
                    Input.TapMouseButton(0);
                    break;
                case "key":
                    Input.TapKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
                    break;
                case "press":
                    if (!HostScene.Press(argument))
                    {
                        Console.WriteLine("no button " + argument);
                    }
                    HostScene.RunFrames(1);
                    break;
                case "pad":
                    HostScene.Pad(argument);
                    break;
                case "pause":
                    EngineLoop.SendApplicationPause(true);
                    break;
                case "resume":
                    // The engine reports the resume, and the platform's activity raises its own.
                    EngineLoop.SendApplicationPause(false);
                    ActivityManager.RaiseResume();
                    break;
                case "open":
                    // The platform opens the app with a URL.
                    ActivityManager.RaiseOpenUrl(argument);
                    break;
                case "screen":
                    Console.Write(HostScene.Screen());
                    break;
                case "quit":
                    return 0;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    break;
            }
        }
        return 0;
    }
}
