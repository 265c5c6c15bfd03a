/*
 * Drives three HUD pieces through their public methods and checks the visible result. A beacon
 * takes resources through its cost UI and lights once the cost is paid, then stays lit. A resource
 * popup merges gains made while it is shown, hides after a time and switches to a full message at
 * the limit. Location title zones write their name to a shared title text but skip a title that is
 * already current. Static state on the title zones is reset first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>Lighting a beacon, resource popups and location titles (J9-J11).</summary>
    public class HudTests : MinigameTest
    {
        [Fact]
        public void PayingTheCostAndClosingLightsTheBeaconForGood()
        {
            MakePlayer(Vector3.zero);
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            Player_ResourceManager backpack = MakeBackpack(Stack(wood, 5));
            LightableObject beacon = null;
            BoxCollider touch = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Beacon");
                BoolSaveStateObject saved = go.AddComponent<BoolSaveStateObject>();
                InteractableObject interact = go.AddComponent<InteractableObject>();
                interact.requestedMenu = RadialMenuType.OneShot;
                touch = go.AddComponent<BoxCollider>();
                interact.interactionColliders.Add(touch);
                beacon = go.AddComponent<LightableObject>();
                beacon.saveState = saved;
                beacon.interactObj = interact;
                beacon.lightCost = Stack(wood, 10);
                beacon.lightButton = Ui<Button>();
                beacon.addButton = Ui<Button>();
                beacon.amountText = Ui<TextMeshProUGUI>();
                beacon.amountIcon = Ui<Image>();
                beacon.litObjects = new GameObject("Flame");
                beacon.uiGroup = new GameObject("Cost UI");
            });
            // One step in, the flame is still off.
            Engine.Step(0.02f);
            Assert.False(beacon.litObjects.activeSelf);

            // With only 5 of the 10 wood, adding leaves the backpack at 5, and closing does not
            // light the beacon.
            beacon.OpenUI();
            beacon.AddResource();
            Assert.Equal(5, backpack.GetResourceAmount(wood));
            beacon.CloseUI();
            Assert.False(beacon.litObjects.activeSelf);

            backpack.AddResource(wood, 10);
            beacon.OpenUI();
            Assert.True(beacon.uiGroup.activeSelf);
            // With 15 wood, two adds leave 5, so 10 were paid. Closing then lights the flame, sets
            // the save state and turns off the collider and interactable.
            beacon.AddResource();
            beacon.AddResource();
            Assert.Equal(5, backpack.GetResourceAmount(wood));
            Assert.True(beacon.lightButton.interactable);
            beacon.CloseUI();
            Assert.True(beacon.litObjects.activeSelf);
            Assert.True(beacon.saveState.state);
            Assert.False(touch.enabled || beacon.interactObj.enabled);

            // Once the beacon is lit, reopening no longer shows the cost UI.
            beacon.OpenUI();
            Assert.False(beacon.uiGroup.activeSelf);
        }

        [Fact]
        public void ResourcePopupsStackWhileShownHideAfterATimeAndReportFull()
        {
            MakePlayer(Vector3.zero);
            // The numbers below fit a limit of 25 wood. 12 + 23 only adds 13, and AddResource
            // returns the 10 left over.
            MakeDatabases(25);
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            Player_ResourceManager backpack = MakeBackpack(Stack(wood, 0));
            GameObject go = new GameObject("Wood popup");
            // The popup starts inactive and is switched on while showing.
            go.SetActive(false);
            go.AddComponent<Animator>();
            NotificationController popup = go.AddComponent<NotificationController>();
            popup.thisResource = ResourceTypes.Wood;
            popup.textMain = Ui<TextMeshProUGUI>();
            popup.textFull = Ui<TextMeshProUGUI>();
            popup.icon = Ui<Image>();
            backpack.notifications = new[] { popup };

            backpack.AddResource(wood, 10);
            Engine.Run(1f);
            // A second gain while the popup is up merges into one line: +15, with the total 15 in
            // brackets. The popup is still up 1 s later and gone 2 s after the second gain.
            backpack.AddResource(wood, 5);
            Assert.Equal("+15 <size=10>(15)", popup.textMain.text);
            Engine.Run(1f);
            Assert.True(go.activeSelf);
            Engine.Run(1f);
            Assert.False(go.activeSelf);

            // After the popup has hidden, a loss starts a fresh line.
            backpack.RemoveResource(wood, 3);
            Assert.Equal("-3 <size=10>(12)", popup.textMain.text);
            Engine.Run(2f);
            Assert.Equal(10, backpack.AddResource(wood, 23));
            Assert.Equal("+13 <size=10>(25)", popup.textMain.text);
            // Adding at the limit swaps the main text for the "Full of Wood" line.
            backpack.AddResource(wood, 1);
            Assert.True(popup.textFull.enabled && !popup.textMain.enabled);
            Assert.Equal("Full of Wood", popup.textFull.text);
        }

        [Fact]
        public void EnteringAnAreaShowsItsTitleOnceAndNeverTheSameTitleTwice()
        {
            // curTitle is static and is reset so a title from another test cannot block these.
            LocationTitleZone.curTitle = null;
            TextMeshProUGUI title = null;
            Engine.Build(() => title = Scenes.LocationTitle(null));
            LocationTitleZone beach = Zone("Sunny Beach", new Vector3(0, 0, 0));
            LocationTitleZone town = Zone("Old Town", new Vector3(20, 0, 0));
            // Only the town is set to trigger more than once.
            town.triggersOnce = false;
            GameObject player = new GameObject("Player") { tag = "Player" };
            player.AddComponent<CapsuleCollider>();
            player.transform.position = new Vector3(0, 0, 50);
            Engine.Run(0.1f);
            Assert.Equal("", title.text ?? "");

            player.transform.position = Vector3.zero;
            Engine.Run(0.1f);
            Assert.Equal("Sunny Beach", title.text);
            player.transform.position = new Vector3(20, 0, 0);
            Engine.Run(0.1f);
            Assert.Equal("Old Town", title.text);
            // Spending 40 s back on the beach does not show its title again.
            player.transform.position = Vector3.zero;
            Engine.Run(40f, 0.1f);
            Assert.Equal("Old Town", title.text);

            // With the text cleared, entering the town again or calling ShowTitle still shows
            // nothing, since Old Town is already the current title.
            title.text = "";
            player.transform.position = new Vector3(20, 0, 0);
            Engine.Run(0.1f);
            Assert.Equal("", title.text);
            town.ShowTitle();
            Assert.Equal("", title.text);
        }

        /// <summary>
        /// Each zone gets a trigger box and takes its object name as its title.
        /// </summary>
        private static LocationTitleZone Zone(string name, Vector3 at)
        {
            GameObject go = new GameObject(name);
            go.transform.position = at;
            go.AddComponent<BoxCollider>().isTrigger = true;
            LocationTitleZone zone = go.AddComponent<LocationTitleZone>();
            zone.areaTitle = name;
            return zone;
        }
    }
}
