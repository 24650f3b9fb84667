// The start: does the engine's part for the game's scripts. It makes the first scene object (UJKGameRoot),
// steps the stand-in frame loop at 60 frames a second of game time, and maps typed lines to the cabinet's inputs.
//   dotnet run --project player -- [frames] [-server]
// Input lines: decide | left | right | up | down | card <id> | wait <frames> | quit
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

static class Program
{
    static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
    static bool inputEnded;

    static int Main(string[] args)
    {
        int frames = args.Select(a => int.TryParse(a, out var n) ? n : -1).FirstOrDefault(n => n >= 0, -1);
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            inputEnded = true;
        }) { IsBackground = true }.Start();

        UnityEngine.SceneManagement.SceneManager.ReferencedAsset = MasterTableOf;
        new GameObject("UJKGameRoot").AddComponent<UJKGameRoot>();
        // The headless server runs in real time, as the game's real-time waits (lobby, role change) expect.
        bool realTime = NetworkingsCommandLineArgs.IsHeadlessServer || !Console.IsInputRedirected && frames < 0;
        int wait = 0;
        Vector2 stick = Vector2.zero;
        for (int frame = 0; frames < 0 || frame < frames; frame++)
        {
            var io = IOBehaviour.Main;
            io.SetInput(BooleanInputType.Decision, false);
            while (wait == 0 && lines.TryDequeue(out var line))
            {
                var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                switch (w[0])
                {
                    case "decide": io.SetInput(BooleanInputType.Decision, true); break;
                    case "left": stick = new Vector2(-1, 0); break;
                    case "right": stick = new Vector2(1, 0); break;
                    case "up": stick = new Vector2(0, 1); break;
                    case "down": stick = new Vector2(0, -1); break;
                    case "card": io.TouchCard(w.Length > 1 ? w[1] : "E004010000000001"); break;
                    case "wait": wait = w.Length > 1 && int.TryParse(w[1], out var n) ? n : 60; break;
                    case "quit": return 0;
                    default: Console.Error.WriteLine($"unknown input: {line}"); break;
                }
            }
            io.SetInput(Vector2InputType.Pedal, stick);
            if (wait == 0) stick = Vector2.zero; else wait--;
            Engine.Step();
            if (frames < 0 && inputEnded && lines.IsEmpty && wait == 0) break;
            if (realTime) Thread.Sleep(16);
        }
        return 0;
    }

    // A scene's field of a master table type refers to the master data the game loads.
    public static object MasterTableOf(Type type) =>
        typeof(MasterDataManager).GetFields().FirstOrDefault(f => !f.IsStatic && f.FieldType == type)?.GetValue(MasterDataManager.GetInstance());
}
