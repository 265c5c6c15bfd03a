using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The island HUD's parts beside the hotbar: status effects, titles, tutorial prompts, boss bar, key prompts and the edit HUD.</summary>
public static partial class Scenes
{
    /// <summary>The tutorial prompts' keys: each a prompt panel of the HUD and an entry of the tutorial database.</summary>
    private static readonly string[] TutorialKeys = { "Fishing", "Building", "Farming" };

    /// <summary>The camera-mode controls panel's key prompts (Edit_ScreenShot_Mode actions) of its building, edit and screenshot groups.</summary>
    private static readonly string[][] ControlPrompts =
    {
        new[] { "Place", "Rotate", "Height", "Back" },
        new[] { "Select", "Fade", "Edit", "Back" },
        new[] { "ToggleUI", "ScreenShot", "Back" },
    };

    /// <summary>The tutorial database: an entry for each of the HUD's prompts, none shown yet.</summary>
    private static TutorialDatabase Tutorials()
    {
        TutorialDatabase tutorials = ScriptableObject.CreateInstance<TutorialDatabase>();
        foreach (string key in TutorialKeys)
        {
            tutorials.prompts.Add(key, false);
        }
        return tutorials;
    }

    /// <summary>
    /// The HUD parts on the main canvas: the status-effect strip with its slot and popup row prefabs, the location title,
    /// the tutorial prompts, the boss bar, the hotbar's key prompts, the camera-mode controls panel and the edit HUD with
    /// its floor toggles, shown in the camera states.
    /// </summary>
    private static void BuildHudParts(Hotbar hotbar)
    {
        Transform canvas = GameObject.Find("MainCanvas").transform;
        Transform prefabs = Prefabs(null);

        EffectStat row = Ui<EffectStat>("EffectStat", prefabs);
        Text(row, "nameText");
        Text(row, "modifierText");
        EffectStatsGroup popup = Ui<EffectStatsGroup>("Popup", prefabs);
        Set(popup, "effectStatPrefab", Wire(row));
        Text(popup, "titleText");
        Text(popup, "timerText");
        StatusEffectSlot slot = Ui<StatusEffectSlot>("StatusEffectSlot", prefabs);
        popup.transform.SetParent(slot.transform, false);
        Set(slot, "popup", Wire(popup));
        Ui<StatusEffectSlots>("StatusEffects", canvas).slotPrefab = Wire(slot);
        Hover(slot.gameObject, slot.OnFocus, slot.OnUnfocus);

        LocationTitle(canvas);

        TutorialPromptManager tutorials = Ui<TutorialPromptManager>("TutorialPrompts", canvas);
        foreach (string key in TutorialKeys)
        {
            GameObject prompt = Ui<RectTransform>(key, tutorials.transform).gameObject;
            prompt.SetActive(false);
            Button close = Ui<Button>("Close", prompt.transform);
            close.onClick.AddListener(tutorials.ClosePrompt);
            close.onClick.AddListener(() => prompt.SetActive(false));
            tutorials.tutorialPrompts.Add(key, prompt);
        }

        BossUI boss = Wire(Ui<BossUI>("BossUI", canvas));
        foreach (Component part in new Component[] { boss.bossText, boss.instantFill, boss.lerpFill })
        {
            part.transform.SetParent(boss.uiGroup.transform, false);
        }
        boss.uiGroup.SetActive(false);

        Prompt(hotbar.roll.text, "Roll");
        Prompt(hotbar.secondaryAbility.text, "Secondary");
        for (int i = 0; i < hotbar.abilitySlots.Length; i++)
        {
            Prompt(hotbar.abilitySlots[i].text, "Skill" + i);
        }

        ControlsUI controls = Ui<ControlsUI>("ControlsUI", canvas);
        Toggle_Elements[] groups = new Toggle_Elements[ControlPrompts.Length];
        for (int g = 0; g < groups.Length; g++)
        {
            groups[g] = Toggle(new[] { "Building", "Edit", "Screenshot" }[g], controls.transform);
            groups[g].toggleObjects = new GameObject[ControlPrompts[g].Length];
            for (int i = 0; i < ControlPrompts[g].Length; i++)
            {
                groups[g].toggleObjects[i] = Ui<RectTransform>(ControlPrompts[g][i], groups[g].transform).gameObject;
                Prompt(Ui<TextMeshProUGUI>("Key", groups[g].toggleObjects[i].transform), ControlPrompts[g][i]);
            }
        }
        controls.buildingGroup = groups[0];
        controls.editGroup = groups[1];
        controls.screenshotGroup = groups[2];

        StateBasedUIManager states = Ui<StateBasedUIManager>("StateUI", canvas);
        GameObject editHud = Ui<RectTransform>("EditHUD", states.transform).gameObject;
        editHud.SetActive(false);
        states.stateUI = new[] { new StateBasedUI { UI = editHud, activeStates = new[] { States.Building, States.Edit, States.Screenshot } } };
        BuildingFadeToggle fade = Ui<BuildingFadeToggle>("FloorToggles", editHud.transform);
        for (int i = 0; i < fade.toggleFloors.Length; i++)
        {
            int level = i;
            fade.toggleFloors[i] = Toggle("Floor " + i, fade.transform);
            fade.toggleFloors[i].onActivate.AddListener(() => fade.SetGlobalFade(level));
        }
        foreach (Toggle_Elements floor in fade.toggleFloors)
        {
            floor.toggleGroup = System.Array.FindAll(fade.toggleFloors, other => other != floor);
        }
        ModeControls(controls, editHud, fade);
    }

    /// <summary>Gives the component's private text field a text child, as the prefab holds it.</summary>
    private static void Text(Component target, string field)
    {
        Set(target, field, Ui<TextMeshProUGUI>(field, target.transform));
    }

    /// <summary>Makes the text a key prompt showing the binding of the named action.</summary>
    private static void Prompt(TMP_Text text, string action)
    {
        text.gameObject.AddComponent<UIDisplayBoundControl>().actionName = action;
    }
}
