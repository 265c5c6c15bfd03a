/*
 * In-game developer console. Awake builds every command as a static object with its action, lists
 * them in commandList and hooks the input field's submit event to Enter. ToggleConsole shows or
 * hides the field. Submitting while the field is focused runs HandleInput, which matches command
 * IDs in the text and parses one argument by the command's type, then closes the console.
 * SelectText and DselectText switch game input off and on around typing, and closing the console
 * always calls DselectText.
 */
using TMPro;

using System.Collections.Generic;
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
    /// <summary>
    /// The first console to wake becomes the target of ToggleConsole. Any later one still builds
    /// commands but cannot be toggled through the static call.
    /// </summary>
    private static DebugConsole instance;

    public TMP_InputField inputField;
    public TMP_Text completionText;
    /// <summary>
    /// Set here only by the god command.
    /// </summary>
    public static bool GodMode;


    private bool showConsole;
    string input;

    /// <summary>
    /// Commands are static, so every Awake rebuilds them. UNLOCKALL and DEVMODE call whichever set
    /// was built last, because they read these fields when invoked.
    /// </summary>
    private static DebugCommand SAVE;
    private static DebugCommand<float> SETTIME;
    private static DebugCommand<int> SETDAY;
    private static DebugCommand<float> TIMESCALE;
    private static DebugCommand<bool> FASTFORWARD;

    private static DebugCommand<int> BACKPACKLEVEL;
    private static DebugCommand<int> GIVE;
    private static DebugCommand<int> TAKE;
    private static DebugCommand<bool> GODMODE;
    private static DebugCommand<int> HEAL;
    private static DebugCommand<int> HURT;
    private static DebugCommand<int> LOADSCENE;

    private static DebugCommand<float> SETDAYLENGTH;

    private static DebugCommand<int> FEED;
    private static DebugCommand<int> STARVE;
    private static DebugCommand<int> SETHUNGER;
    private static DebugCommand DEBUG;

    private static DebugCommand UNLOCKWEAPONS;
    private static DebugCommand UNLOCKCONSTRUCTS;
    private static DebugCommand UNLOCKALL;

    /// <summary>
    /// Internal rather than private, so other classes in the assembly can invoke it.
    /// </summary>
    internal static DebugCommand DEVMODE;
    private static DebugCommand<int> WARP;

    private static DebugCommand<int> HUD;
    private static DebugCommand RESETSPAWN;

    /// <summary>
    /// HandleInput tries commands in this list's order.
    /// </summary>
    public List<DebugCommandBase> commandList;

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }

        SAVE = new DebugCommand("save", "Saves the game", "", () =>
        {
            SaveManager.Save(SaveLoadMask.All, true, false, false, "DebugConsole Save");
        });

        SETTIME = new DebugCommand<float>("settime", "Sets the time to a specific hour", "<time>", (x) =>
        {
            GameManager.Instance.skyDome.Cycle.Hour = x;
            // The hour listeners are called by hand after the hour is set, so they react to the
            // new time at once.
            TOD_Time.CallOnHour();
        });

        SETDAY = new DebugCommand<int>("setday", "Sets the day between 1-31", "<day>", (x) =>
        {
            GameManager.Instance.skyDome.Cycle.Day = x;
            TOD_Time.CallOnDay();
        });

        TIMESCALE = new DebugCommand<float>("timescale", "Sets the timescale to x", "<time>", (x) =>
        {
            Time.timeScale = x;
        });

        // true gives 0.1 minutes per day, which is six seconds. false gives 30 minutes.
        FASTFORWARD = new DebugCommand<bool>("fastfwd", "Speeds up time", "<true>", (x) =>
        {
            if (x)
                GameManager.Instance.SkyTime.DayLengthInMinutes = .1f;
            else
                GameManager.Instance.SkyTime.DayLengthInMinutes = 30f;
        });

        BACKPACKLEVEL = new DebugCommand<int>("bp", "Sets the player's backpack to a specified level", "<level>", (x) =>
        {
            PlayerInfo.backPackLvl = x;
            PlayerInfo.player.SetBackPack();
            // The notification reads the backpack name after SetBackPack, so it names the new
            // level's pack.
            InventoryUI.Instance.CreateNotification(PlayerInfo.backPack.name + " Unlocked");
        });

        GIVE = new DebugCommand<int>("give", "Gives the player a specified amount of each resource", "<amount>", (x) =>
        {
            // Adds x to each resource in the player's list, so "give 100" adds 100 of every
            // resource.
            foreach (Cost cost in Player.Instance.playerRecources.resources)
            {
                Player.Instance.playerRecources.AddResource(cost.resource, x, true);
            }
        });

        TAKE = new DebugCommand<int>("take", "Removes the specified amount of each resource", "<amount>", (x) =>
        {
            foreach (Cost cost in Player.Instance.playerRecources.resources)
            {
                Player.Instance.playerRecources.RemoveResource(cost.resource, x, false, true);
            }
        });

        GODMODE = new DebugCommand<bool>("god", "Sets god mode", "<true/false>", (x) =>
        {
            GodMode = x;
        });

        HEAL = new DebugCommand<int>("heal", "Heal player by x amount", "<amount>", (x) =>
        {
            Player.Instance.health.Modify(x);
            // The event fires after Modify, so listeners receive the updated HP and max HP.
            EventHandler.OnHPChange(Player.Instance.health.maxHP, Player.Instance.health.HP);
        });

        HURT = new DebugCommand<int>("hurt", "Hurt player by x amount", "<amount>", (x) =>
        {
            Player.Instance.health.Modify(-x);
            EventHandler.OnHPChange(Player.Instance.health.maxHP, Player.Instance.health.HP);
        });

        LOADSCENE = new DebugCommand<int>("load", "Loads a scene by build index", "<scene>", (x) =>
        {
            // The destination is stored before LoadScene runs.
            LoadLevel.destinationLevel = x;
            GameManager.Instance.LoadScene(x, SaveLoadMask.LEVEL_INFO);
        });

        SETDAYLENGTH = new DebugCommand<float>("daylength", "Sets the length of day to x minutes", "<minutes>", (x) =>
        {
            GameManager.Instance.skyTime.DayLengthInMinutes = x;
        });

        FEED = new DebugCommand<int>("feed", "Adds x to the hunger bar", "<amount>", (x) =>
        {
            PlayerInfo.player.hunger += x;
        });

        STARVE = new DebugCommand<int>("starve", "Remove x from the hunger bar", "<amount>", (x) =>
        {
            PlayerInfo.player.hunger -= x;
        });

        SETHUNGER = new DebugCommand<int>("sethunger", "Set hunger to x", "<amount>", (x) =>
        {
            PlayerInfo.player.hunger = x;
        });

        DEBUG = new DebugCommand("debug", "Toggles debugger", "", () =>
        {
            CustomDebugger.ToggleDebugger();
        });

        UNLOCKWEAPONS = new DebugCommand("unlock weapons", "Unlocks weapon databases", "", () =>
        {
            DataBase_Manager.WeaponDB.UnlockAll();
        });

        UNLOCKCONSTRUCTS = new DebugCommand("unlock constructs", "Unlocks construct databases", "", () =>
        {
            DataBase_Manager.ConstructDB.SetLockState(true);
        });

        // Runs the two unlock commands in order. DEVMODE below chains backpack level 4, 50000 of
        // each resource and this command.
        UNLOCKALL = new DebugCommand("unlock databases", "Unlocks all databases", "", () =>
        {
            UNLOCKWEAPONS.Invoke();
            UNLOCKCONSTRUCTS.Invoke();
        });

        DEVMODE = new DebugCommand("devmode", "Upgrades backpack, gives max resources and unlocks all databases", "", () =>
        {
            BACKPACKLEVEL.Invoke(4);
            GIVE.Invoke(50000);
            UNLOCKALL.Invoke();
        });

        WARP = new DebugCommand<int>("warp", "Warps player to portal x", "<id>", (x) =>
        {
            EventHandler.OnWarpTo(x);
        });

        HUD = new DebugCommand<int>("hud", "Set the hud visible or not", "<0,1>", (x) =>
        {
            // 0 hides the HUD and any other value shows it. Nothing happens when no pause menu
            // exists.
            if (PauseMenu.Instance)
                PauseMenu.Instance.ToggleHUD(x == 0 ? false : true);
        });

        RESETSPAWN = new DebugCommand("respawn", "Respawns the player to the level entrance", "", () =>
        {
            // Moves the player to the stored level spawn position, keeping the current rotation.
            PlayerInfo.motor.SetPositionAndRotation(Player.LevelSpawnPos, Player.Instance.transform.rotation, true);
            ScreenEffects.EnableSmoothFollow(true);
        });

        commandList = new List<DebugCommandBase>
        {
            SAVE, SETTIME, SETDAY, TIMESCALE, FASTFORWARD, BACKPACKLEVEL, GIVE, TAKE, GODMODE, HEAL, HURT, LOADSCENE, SETDAYLENGTH, FEED, STARVE, SETHUNGER, DEBUG, UNLOCKWEAPONS, UNLOCKCONSTRUCTS, UNLOCKALL, DEVMODE, WARP, HUD, RESETSPAWN
        };

        // Enter receives the submitted string but reads inputField.text itself.
        inputField.onSubmit.AddListener(Enter);
    }

    private void OnDestroy()
    {
        // The static is cleared only when this object is the registered console, so destroying a
        // duplicate leaves the live one reachable.
        if (instance == this)
        {
            instance = null;
        }
    }

    public void SelectText()
    {
        // Sets eatInput and turns game input off while typing, so keystrokes do not drive the
        // player. The completion hint is shown.
        PlayerInfo.eatInput = true;

        GameInputManager.DisableGameInput();

        completionText.gameObject.SetActive(true);
    }

    public void DselectText()
    {
        PlayerInfo.eatInput = false;

        GameInputManager.EnableGameInput();

        completionText.gameObject.SetActive(false);
    }

    public static void ToggleConsole()
    {
        if (!instance)
        {
            return;
        }

        instance.Toggle();
    }

    private void Toggle()
    {
        // The field is cleared on both opening and closing, so an old command never reappears.
        inputField.text = "";

        showConsole = !showConsole;

        if (showConsole)
        {
            inputField.gameObject.SetActive(true);
            inputField.Select();
        }

        else
            inputField.gameObject.SetActive(false);

        // Closing always restores game input through DselectText, even when the field never took
        // focus.
        if (!showConsole)
        {
            DselectText();
        }
    }

    public void ValueChanged(string value)
    {

    }

    public void Enter(string value)
    {
        // Submits are ignored unless the field has focus.
        if (inputField.isFocused)
        {
            completionText.gameObject.SetActive(false);
            input = inputField.text;
            HandleInput();

            // Clearing the event system's selection takes focus off the field before it is hidden.
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            // The console closes after every submitted line.
            if (showConsole)
                Toggle();
        }
    }

    private void HandleInput()
    {
        // Splits on single spaces, so properties[1] is the word after the first space: "settime
        // 14.5" gives "14.5". Multi-word IDs such as "unlock weapons" take no argument, so index 1
        // is read only for one-word commands.
        string[] properties = input.Split(' ');

        for (int i = 0; i < commandList.Count; i++)
        {
            DebugCommandBase command = commandList[i];
            // A substring test: every command whose ID appears anywhere in the line runs, in list
            // order.
            if (input.Contains(command.ID))
            {
                // DebugCommand and DebugCommand<T1> are separate classes, so the as-casts pick
                // exactly one branch, chosen by argument type. A missing argument throws
                // IndexOutOfRangeException and unparsable text throws FormatException. Either way,
                // the rest of the loop does not run.
                if (commandList[i] as DebugCommand != null)
                {
                    (commandList[i] as DebugCommand).Invoke();
                }
                else
                if (commandList[i] as DebugCommand<int> != null)
                {
                    (commandList[i] as DebugCommand<int>).Invoke(int.Parse(properties[1]));
                }
                else

                if (commandList[i] as DebugCommand<float> != null)
                {
                    (commandList[i] as DebugCommand<float>).Invoke(float.Parse(properties[1]));
                }
                else

                if (commandList[i] as DebugCommand<bool> != null)
                {
                    (commandList[i] as DebugCommand<bool>).Invoke(bool.Parse(properties[1]));
                }
            }
        }
    }
}
