using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// Runs the game in real time: builds the scenes, loads LoadingScene and steps frames; typed lines Escape, R or H press that key.
public static class Program
{
    public static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--data");
        string data = i >= 0 && i + 1 < args.Length ? args[i + 1] : FindData(AppContext.BaseDirectory);
        Scenes.Register(data);
        SceneManager.LoadScene("LoadingScene");
        ConcurrentQueue<KeyCode> keys = new ConcurrentQueue<KeyCode>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                KeyCode key;
                if (Enum.TryParse(line.Trim().ToLowerInvariant() == "esc" ? "Escape" : line.Trim(), true, out key))
                    keys.Enqueue(key);
            }
        }) { IsBackground = true }.Start();
        Stopwatch clock = Stopwatch.StartNew();
        for (long frame = 1; ; frame++)
        {
            KeyCode key;
            while (keys.TryDequeue(out key))
                Input.PressKey(key);
            Engine.Step();
            int wait = (int)(frame * Engine.DeltaTime * 1000 - clock.ElapsedMilliseconds);
            if (wait > 0)
                Thread.Sleep(wait);
        }
    }

    // The repository's data/ folder, found upward from the program.
    static string FindData(string dir)
    {
        for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "data", "static.json")))
                return Path.Combine(d.FullName, "data");
        return "data";
    }
}
