// Starts the game's server stand-in (or uses the address given), loads the scene, runs the frames and reads the
// player's input: tap, goal, rate N, menu, close, skip, last, info, hideinfo, ok, quit.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        string arg = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "levels.json");
        GameServer server = arg.StartsWith("http") ? null : new GameServer(arg);
        OnlineLevelScene scene = OnlineLevelScene.Build(server == null ? arg : server.address);
        string line = string.Empty;

        while (line != "quit")
        {
            if (line != string.Empty) scene.Input(line);
            Host.Run(3);
            Console.Write(scene.Screen());
            if (SceneManager.GetActiveScene().name != OnlineLevelScene.NAME) break;
            Console.Write("> ");
            line = Console.ReadLine() ?? "quit";
        }

        if (server != null) server.Dispose();
    }
}
