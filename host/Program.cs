using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The start: plays the Unity player's part for the game's scripts — the build's scene list, the scenes' contents, frames.</summary>
public static class Program
{
    /// <summary>The build's scenes in the order the code uses their indexes.</summary>
    public static readonly string[] SceneList =
    {
        "IntroScreen", "MainMenu", "LoadingScreen", "IslandScene", "TownScene", "CaveScene", "CaveScene_BuildZone", "CaveScene_Small"
    };

    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        if (string.IsNullOrEmpty(data))
        {
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game");
        }
        Directory.CreateDirectory(data);
        Engine.PersistentDataPath = data;
        Engine.SetScenes(SceneList);
        Engine.SceneBuilder = Scenes.Build;

        float seconds = 20f;
        Engine.RunRuntimeInitializeMethods(typeof(GameManager).Assembly, RuntimeInitializeLoadType.SubsystemRegistration);
        Engine.RunRuntimeInitializeMethods(typeof(GameManager).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
        SceneManager.LoadScene(0);
        Engine.Step(1f / 30f);
        Engine.RunRuntimeInitializeMethods(typeof(GameManager).Assembly, RuntimeInitializeLoadType.AfterSceneLoad);
        for (float t = 0f; t < seconds && !Engine.QuitRequested; t += 1f / 30f)
        {
            Engine.Step(1f / 30f);
        }
        Engine.SendApplicationQuit();
        return 0;
    }
}
