using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// dotnet run --project host: starts the game and runs frames in real time. Each line read from
    /// standard input is a tap "ScreenName HandlerName [value]" (the target may also be an object's
    /// name: "Object Name HandlerName"), "click ObjectName", "drag ObjectName > TargetName", "back" (the
    /// Android back key for one frame), "press Name" / "move Name" / "release" (the finger on a board card
    /// named by its id, or on an object), "board" (the cards on the board), "show ScreenName" (the texts it
    /// shows), "wait seconds" or "quit".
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
            long frames = 0;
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
                        else if (parts[0] == "show")
                            Console.WriteLine(host.Show(parts[1]));
                        else if (parts[0] == "back")
                            Input.SetKeyDownForNextFrame(KeyCode.Escape);
                        else if (parts[0] == "click")
                            host.Click(command.Substring(6).Trim());
                        else if (parts[0] == "press" || parts[0] == "move")
                            host.Pointer(command.Substring(parts[0].Length + 1).Trim(), parts[0] == "press");
                        else if (parts[0] == "release")
                            Input.SetMouseButtonUpForNextFrame(0);
                        else if (parts[0] == "board")
                            Console.WriteLine(BoardScene.Show());
                        else if (parts[0] == "drag")
                            host.Drag(command.Substring(5, command.IndexOf(" > ") - 5).Trim(), command.Substring(command.IndexOf(" > ") + 3).Trim());
                        else
                            host.TapLine(parts);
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
                // Paced to the frame time, so the game's clock keeps to the wall clock.
                frames++;
                Thread.Sleep(Math.Max(0, (int)(frames * GameHost.FrameTime * 1000 - clock.ElapsedMilliseconds)));
                EngineLoop.Tick(GameHost.FrameTime);
            }
            host.Stop();
        }
    }
}
