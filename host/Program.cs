using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The start: plays the Unity player's part for the game's scripts — the build's scene list, the scenes' contents, frames.</summary>
public static class Program
{
    /// <summary>The build's scenes in the order the code uses their indexes.</summary>
    public static readonly string[] SceneList =
    {
        "IntroScreen", "MainMenu", "LoadingScreen", "IslandScene", "TownScene", "CaveScene", "CaveScene_BuildZone", "CaveScene_Small"
    };

    private const float Frame = 1f / 30f;

    /// <summary>
    /// No arguments: the intro into the main menu, then the save slots the menu shows. "play NAME": the clicks that create
    /// the world NAME (or play it if its save exists), a few game seconds on the island, then the pause menu's Quit.
    /// </summary>
    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        if (string.IsNullOrEmpty(data))
        {
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game");
        }
        Directory.CreateDirectory(data);
        Engine.PersistentDataPath = data;
        Console.WriteLine("Persistent data: " + data);
        Start();
        SaveFileUIManager saves = OpenSaves();
        foreach (SaveSlot shown in saves.slots)
        {
            if (shown.file != null)
            {
                Console.WriteLine("Save slot " + shown.number + ": " + shown.saveName.text + ", " + Regex.Replace(shown.saveInfo.text, "<[^>]*>|\n", ""));
            }
        }
        if (saves.slots.TrueForAll(s => s.file == null))
        {
            Console.WriteLine("No save slots found.");
        }
        if (args.Length < 2 || args[0] != "play")
        {
            Engine.SendApplicationQuit();
            return 0;
        }
        if (!Play(saves, args[1]))
        {
            return 1;
        }
        Report("Entered");
        Walk(2f);
        Report("Walked");
        Press("Jump");
        Run(0.3f);
        Console.WriteLine("Jumped to height " + Player.Instance.transform.position.y.ToString("0.00"));
        Run(3f);
        Report("Playing");
        Quit();
        Console.WriteLine("Saved " + SaveManager.activeSave.worldName + ": " + SaveManager.activeSave.time + ", player at "
            + new Vector3(SaveManager.activeSave.playerData.posX, SaveManager.activeSave.playerData.posY, SaveManager.activeSave.playerData.posZ));
        Engine.SendApplicationQuit();
        return Engine.QuitRequested ? 0 : 1;
    }

    /// <summary>Runs the intro into the main menu and clicks its play button, which shows the save slots.</summary>
    public static SaveFileUIManager OpenSaves()
    {
        Run(Scenes.IntroLength + 1f);
        Click(UnityEngine.Object.FindObjectOfType<MainMenu>().playButton);
        Run(3f);
        return UnityEngine.Object.FindObjectOfType<SaveFileUIManager>();
    }

    /// <summary>
    /// Plays the world's slot if it has one; otherwise types the name into the free slot, clicks Create and then the
    /// customizer's Start. Runs until the gameplay scene is in; false (with the reason printed) if the menu refuses.
    /// </summary>
    public static bool Play(SaveFileUIManager saves, string world)
    {
        SaveSlot slot = saves.slots.Find(s => s.file != null && s.file.worldName == world);
        if (slot != null)
        {
            Click(slot.playButton.gameObject);
        }
        else
        {
            slot = saves.slots.Find(s => s.gameObject.activeSelf && s.file == null);
            if (slot == null)
            {
                Console.WriteLine("No free save slot.");
                return false;
            }
            slot.input.text = world;
            if (!slot.createButton.interactable)
            {
                Console.WriteLine("Name refused: " + slot.nameWarning.text);
                return false;
            }
            Click(slot.createButton.gameObject);
            Run(3f);
            Click(saves.menu.customizerGroup.transform.Find("Start").gameObject);
        }
        for (int i = 0; i < 300 && SceneManager.GetActiveScene().buildIndex < 3; i++)
        {
            Engine.Step(Frame);
        }
        return SceneManager.GetActiveScene().buildIndex >= 3;
    }

    /// <summary>The player's action of that name in its current control map, which a key or button raises.</summary>
    public static InputAction Action(string name)
    {
        return Player.Instance.playerInput.currentActionMap.FindAction(name);
    }

    /// <summary>A press and release of the action's key (released on the action pressed, though the press switched the map).</summary>
    public static void Press(string action)
    {
        InputAction key = Action(action);
        key.Raise(1f);
        Engine.Step(Frame);
        key.Raise(0f);
    }

    /// <summary>
    /// Holds the mouse ahead of the player and the Move button down for the given time (point-and-click, the default
    /// controls), then lets go.
    /// </summary>
    public static void Walk(float seconds)
    {
        foreach (InputDevice device in InputSystem.devices)
        {
            if (device.native && device is Mouse)
            {
                InputState.Change(device, new MouseState { position = new Vector2(Screen.width / 2f, Screen.height * 0.9f) });
            }
        }
        Engine.Step(Frame);
        Action("Move").Raise(Vector2.up);
        Run(seconds);
        Action("Move").Raise(Vector2.zero);
    }

    /// <summary>
    /// Opens the pause menu with the Pause action and clicks its save-to-menu button; runs until the main menu is in, clicks
    /// its play button and returns the save slots it then shows.
    /// </summary>
    public static SaveFileUIManager ToMenu()
    {
        Press("Pause");
        Click(PauseMenu.Instance.SaveToMenuButton);
        for (int i = 0; i < 300 && SceneManager.GetActiveScene().buildIndex != 1; i++)
        {
            Engine.Step(Frame);
        }
        Click(UnityEngine.Object.FindObjectOfType<MainMenu>().playButton);
        Run(3f);
        return UnityEngine.Object.FindObjectOfType<SaveFileUIManager>();
    }

    /// <summary>Opens the pause menu with the Pause action (Escape) and clicks its Quit, which saves; runs until the game quits.</summary>
    public static void Quit()
    {
        Press("Pause");
        Click(PauseMenu.Instance.SaveAndExitButton);
        for (int i = 0; i < 300 && !Engine.QuitRequested; i++)
        {
            Engine.Step(Frame);
        }
    }

    /// <summary>What Unity's player does before the first frame: the scene list, the start-up methods and scene 0.</summary>
    public static void Start()
    {
        Engine.SetScenes(SceneList);
        Engine.SceneBuilder = Scenes.Build;
        Engine.RunRuntimeInitializeMethods(typeof(GameManager).Assembly, RuntimeInitializeLoadType.SubsystemRegistration);
        Engine.RunRuntimeInitializeMethods(typeof(GameManager).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
        SceneManager.LoadScene(0);
        Engine.Step(Frame);
        Engine.RunRuntimeInitializeMethods(typeof(GameManager).Assembly, RuntimeInitializeLoadType.AfterSceneLoad);
    }

    /// <summary>Runs frames for the given time.</summary>
    public static void Run(float seconds)
    {
        Engine.Run(seconds, Frame);
    }

    /// <summary>A click on the object's button, which selects it.</summary>
    public static void Click(GameObject button)
    {
        Button clicked = button.GetComponent<Button>();
        clicked.Select();
        clicked.onClick.Invoke();
    }

    private static void Report(string what)
    {
        Console.WriteLine(what + " " + SceneManager.GetActiveScene().name + ": " + TimeData.currentTime + ", player at " + Player.Instance.transform.position);
    }
}
