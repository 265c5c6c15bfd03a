/*
 * Tests for the HUD parts around the hotbar: the status-effect strip and its hover popup, the area
 * title, tutorial prompts, the boss bar, key prompts and the controls panel, and the edit-mode
 * floor fade. Each test starts the island with Play, creates or triggers the source of a HUD
 * change, advances game time, and checks the UI objects. Each test also ends by asserting that no
 * errors were logged. Back raises the Back action instead of pressing it, because leaving a camera
 * mode also removes the action map that holds Back.
 */
using Flow.StatusEffects;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island HUD's parts beside the hotbar, driven from `play`'s island.</summary>
    public class HudPartsTests : IslandTest
    {
        /// <summary>A click of the right button, which leaves a camera mode and with it the action map that holds Back.</summary>
        private static void Back()
        {
            UnityEngine.InputSystem.InputAction back = Program.Action("Back");
            // Raising 1 and then 0 makes a press followed by a release, and the 0.1 s run lets the
            // game react.
            back.Raise(1f);
            back.Raise(0f);
            Program.Run(0.1f);
        }

        [Fact]
        public void AStatusEffectGetsASlotInTheStripWhosePopupShowsOnHoverUntilItEnds()
        {
            Play();
            // The effect is built by hand with one movement modifier of −30 that lasts 1 s.
            StatusEffectDescriptor guard = new StatusEffectDescriptor
            {
                name = "Guard",
                effects = new IEffectDescriptor[] { new MovementSpeedEffectDescriptor { Modifier = -30, Duration = 1f } },
            };
            // What eating a food with an effect or raising a shield does.
            Player.Instance.statusEffectProcessor.Add(guard);
            Program.Run(0.1f);

            StatusEffectSlot slot = Object.FindObjectOfType<StatusEffectSlots>().GetComponentInChildren<StatusEffectSlot>();
            EffectStatsGroup popup = slot.GetComponentInChildren<EffectStatsGroup>(true);
            // The popup exists and is filled in before any hover, with the title and one stat row
            // (the true flag also finds inactive children), but it stays hidden.
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal("Guard", popup.transform.Find("titleText").GetComponent<TextMeshProUGUI>().text);
            Assert.Single(popup.GetComponentsInChildren<EffectStat>(true));
            slot.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerEnter(null);
            // The popup appears only after the pointer has hovered for a while; 0.6 s is enough
            // here.
            Program.Run(0.6f);
            Assert.True(popup.gameObject.activeSelf);
            slot.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerExit(null);
            // Leaving the slot hides the popup at once, with no time run.
            Assert.False(popup.gameObject.activeSelf);
            Program.Run(1f);
            // By now 0.1 + 0.6 + 1 = 1.7 s have passed, beyond the effect's 1 s, so its slot is
            // gone.
            Assert.Null(Object.FindObjectOfType<StatusEffectSlot>());
            Assert.Equal("", errors);
        }

        [Fact]
        public void WalkingIntoAnAreaShowsItsTitle()
        {
            Play();
            GameObject zone = new GameObject("Cove");
            zone.transform.position = Player.Instance.transform.position;
            // The trigger zone is created at the player's position, so the player is already
            // inside it when time runs.
            zone.AddComponent<BoxCollider>().isTrigger = true;
            zone.AddComponent<LocationTitleZone>().areaTitle = "Sunny Cove";
            Program.Run(0.2f);
            Assert.Equal("Sunny Cove", LocationTitleController.Instance.textMesh.text);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ATutorialPromptPausesUntilClosedAndShowsOnceAWorld()
        {
            Play();
            TutorialPromptActivator rod = new GameObject("Rod").AddComponent<TutorialPromptActivator>();
            rod.prompt = "Fishing";
            TutorialPromptManager prompts = Object.FindObjectOfType<TutorialPromptManager>();
            GameObject fishing = prompts.tutorialPrompts["Fishing"];

            rod.Activate();
            Assert.True(fishing.activeSelf);
            // An open prompt sets the time scale to 0, and closing it restores 1.
            Assert.Equal(0f, Time.timeScale);
            Program.Click(fishing.transform.Find("Close").gameObject);
            Assert.False(fishing.activeSelf);
            Assert.Equal(1f, Time.timeScale);

            // Replaying the same "Alpha" save shows the prompt was remembered for this world,
            // since activating it again leaves it hidden and time running.
            Program.Play(Program.ToMenu(), "Alpha");
            rod = new GameObject("Rod").AddComponent<TutorialPromptActivator>();
            rod.prompt = "Fishing";
            rod.Activate();
            Assert.False(Object.FindObjectOfType<TutorialPromptManager>().tutorialPrompts["Fishing"].activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ABossFightShowsTheBossBarUntilItEnds()
        {
            Play();
            GameObject crab = new GameObject("Crab King");
            Health hp = crab.AddComponent<Health>();
            // With 100 max HP, setting HP to 40 should leave the bar's fill at 40 / 100 = 0.4,
            // compared to 3 decimals.
            hp.maxHP = hp.HP = 100f;
            BossHealthUIBridge bridge = crab.AddComponent<BossHealthUIBridge>();
            bridge.bossName = "Crab King";
            bridge.bossHP = hp;

            bridge.StartBossFight();
            BossUI bar = BossUI.instance;
            Assert.True(bar.uiGroup.activeInHierarchy);
            Assert.Equal("Crab King", bar.bossText.text);
            hp.SetHP(40f);
            Program.Run(1f);
            Assert.Equal(0.4f, bar.instantFill.fillAmount, 3);
            bridge.EndBossFight();
            Assert.False(bar.uiGroup.activeSelf);
            Assert.Equal("", errors);
        }

        [Fact]
        public void KeyPromptsShowTheBindingsAndTheControlsPanelTheCameraModesKeys()
        {
            Play();
            Hotbar hotbar = Object.FindObjectOfType<Hotbar>();
            // The roll prompt shows the bound key's display name.
            Assert.Equal("LShift", hotbar.roll.text.text);
            ControlsUI controls = Object.FindObjectOfType<ControlsUI>();
            // The edit group's first toggle object is shown only in edit mode, while the
            // screenshot group's stays hidden.
            Assert.False(controls.editGroup.toggleObjects[0].activeSelf);

            Program.Press("Edit");
            Assert.True(controls.editGroup.toggleObjects[0].activeSelf);
            Assert.False(controls.screenshotGroup.toggleObjects[0].activeSelf);
            // The edit group's second toggle object shows the key bound for its action.
            Assert.Equal("Page Up", controls.editGroup.toggleObjects[1].GetComponentInChildren<TextMeshProUGUI>().text);
            Back();
            Assert.False(controls.editGroup.toggleObjects[0].activeSelf);
            Assert.Equal("", errors);
        }

        [Fact]
        public void LeavingEditModeEndsTheFloorFade()
        {
            Play();
            GameObject wall = new GameObject("Wall");
            // A bare object with a renderer and an Occluder stands in for a wall that the floor
            // fade can reach.
            wall.AddComponent<MeshRenderer>();
            Occluder occluder = wall.AddComponent<Occluder>();
            Program.Run(0.1f);

            Program.Press("Edit");
            BuildingFadeToggle floors = Object.FindObjectOfType<BuildingFadeToggle>();
            Program.Press("Floor1");
            // Pressing Floor1 in edit mode adds the Global fade source to the occluder and makes
            // floor toggle 1 active.
            Assert.True(occluder.SourceContains(FadeSource.Global));
            Assert.True(floors.toggleFloors[1].isActive);
            Back();
            Assert.False(floors.isActiveAndEnabled);
            // Leaving edit mode disables the toggle panel and removes the Global source again.
            Assert.False(occluder.SourceContains(FadeSource.Global));
            Assert.Equal("", errors);
        }
    }
}
