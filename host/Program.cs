using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// dotnet run --project host: starts the game and runs frames in real time. Each line read from
    /// standard input is a tap "ScreenName HandlerName", "back" (the Android back key for one
    /// frame), "wait seconds" or "quit".
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            GameHost host = new GameHost();
            host.Start();
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double waitUntil = 0;
            while (true)
            {
                if (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out string command))
                {
                    string[] parts = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        if (parts.Length == 0)
                            continue;
                        if (parts[0] == "quit")
                            break;
                        if (parts[0] == "wait")
                            waitUntil = clock.Elapsed.TotalSeconds + float.Parse(parts[1]);
                        else if (parts[0] == "back")
                            Input.SetKeyDownForNextFrame(KeyCode.Escape);
                        else
                            host.Tap(parts[0], parts[1], parts.Length > 2 ? string.Join(" ", parts, 2, parts.Length - 2) : null);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("host: " + command + ": " + (e.InnerException ?? e).Message);
                    }
                }
                else if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    break;
                }
                Thread.Sleep(15);
                EngineLoop.Tick(GameHost.FrameTime);
            }
            host.Stop();
        }
    }
}
