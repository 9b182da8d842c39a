// The start: the Unity player's part. Loads the first scene, Scene_Begin, and runs the frame loop until
// Application.Quit or the number of frames given on the command line; the game's log goes to the console.
//   dotnet run --project host [-- frames]
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = -1; // no count: until Application.Quit, at 60 frames a second as the player runs
        if (args.Length > 0 && (!int.TryParse(args[0], out frames) || frames < 0))
        {
            Console.Error.WriteLine("usage: Host [frames]");
            return 2;
        }
        Console.WriteLine($"[host] saves in {Application.persistentDataPath}, data in {Application.streamingAssetsPath}");

        SceneBegin.Register();
        SceneManager.LoadScene(SceneBegin.Name);
        var clock = Stopwatch.StartNew();
        int frame = 0;
        while (!EngineLoop.QuitRequested && (frames < 0 || frame < frames))
        {
            EngineLoop.Frame();
            frame++;
            // A first run opens on the archive page with no slot: the player makes the first one.
            if (SceneBegin.Current != null && SceneBegin.Current.NewFirstSlot())
                Console.WriteLine("[host] first run: new save slot 1 (its \"new\" button, then the name page's confirm)");
            if (frames < 0)
            {
                int wait = (int)(frame * 1000L / 60 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
        }
        if (SceneBegin.Current != null && SceneManager.GetActiveScene().name == SceneBegin.Name)
            Console.WriteLine("[host] menu: " + SceneBegin.Current.Describe());
        Console.WriteLine($"[host] stopped after {frame} frames in {SceneManager.GetActiveScene().name}");
        return 0;
    }
}
