/*
 * Gives each test a fresh server on a free port, a temporary folder for PlayerPrefs and one log
 * that takes both console streams. Start builds the scene and runs three seconds of frames, Do
 * feeds each line and then runs three seconds more, and Dispose unloads the scene and puts the
 * console, folder and culture back.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene against the server stand-in, with its own saved data.
public abstract class ChallengeTest : IDisposable
{
    protected readonly GameServer server = new GameServer(Path.Combine(AppContext.BaseDirectory, "levels.json"));
    protected readonly StringWriter log = new StringWriter();
    protected OnlineLevelScene scene;
    private readonly string data = Directory.CreateTempSubdirectory().FullName;
    private readonly TextWriter output = Console.Out;
    private readonly TextWriter errors = Console.Error;
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;

    protected ChallengeTest()
    {
        // PlayerPrefs reloads whenever this path changes, so no test sees another test's saved
        // data.
        Application.persistentDataPath = data;
        Console.SetOut(log);
        Console.SetError(log);
    }

    protected void Start(string address = null)
    {
        scene = OnlineLevelScene.Build(address ?? server.address);
        Host.Run(3);
    }

    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            scene.Input(line);
            Host.Run(3);
        }
    }

    public void Dispose()
    {
        SceneManager.LoadScene("MainMenu");
        server.Dispose();
        Console.SetOut(output);
        Console.SetError(errors);
        Directory.Delete(data, true);
        CultureInfo.CurrentCulture = culture;
    }
}
