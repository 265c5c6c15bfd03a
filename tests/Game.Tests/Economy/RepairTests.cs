/*
 * Tests for repairing a structure and unlocking a door. The repair test builds an upgradeable
 * bridge with a 10-wood cost and starts the interaction through InteractableObject. It then clicks
 * the upgrade button and checks the charge, the mesh and collider switch, the UpgradeObject event,
 * the notification title and the save record keyed by the bridge position. The door test checks
 * that a load-time unlock restores the visual state without firing onUnlock, and that a normal
 * unlock fires it once.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class RepairTests : EconomyTest
    {
        [Fact]
        public void RepairingStructureChargesSwitchesMeshAndIsSavedByPosition()
        {
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            // Wood starts at 15 so that the 10-wood repair is affordable and leaves 5.
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(wood, 15));
            Interactable_UpgradeObject bridge = null;
            TextMeshProUGUI title = null;
            List<string> upgraded = new List<string>();
            Engine.Build(() =>
            {
                title = Scenes.LocationTitle(null);
                GameObject go = new GameObject("Bridge");
                go.transform.position = new Vector3(4, 0, 7);
                InteractableObject interactable = go.AddComponent<InteractableObject>();
                bridge = Scenes.Wire(go.AddComponent<Interactable_UpgradeObject>());
                bridge.m_UpgradeObjName = "Bridge";
                bridge.upgradeType = UpgradeType.switchObject;
                bridge.upgradeCost = new[] { C(wood, 10) };
                bridge.notifcationText = "Bridge Repaired";
                bridge.costSlots = new[] { Slot() };
                bridge.upgradeButton.onClick.AddListener(bridge.UpgradeObject);
                // The upgraded colliders are expected to stay disabled until the repair.
                bridge.upgradedCols = new Collider[] { go.AddComponent<BoxCollider>() };
                interactable.beginEvents.AddListener(bridge.TurnOnUI);
            });
            // Each UpgradeObject event records its name joined with its flag, so one successful
            // repair yields "BridgeTrue".
            EventHandler.UpgradeObject += (name, done) => upgraded.Add(name + done);
            Engine.Step(0.02f);
            Assert.False(bridge.repairedObj.activeSelf);
            Assert.False(bridge.upgradedCols[0].enabled);

            // Starting the interaction calls TurnOnUI through beginEvents, which is expected to
            // make the button usable.
            bridge.GetComponent<InteractableObject>().BeginInteraction();
            Assert.True(bridge.upgradeButton.interactable);
            bridge.upgradeButton.onClick.Invoke();
            // The restored-structure save event is raised here so that the repair is written into
            // restoredStrucures, which the last assert reads by position.
            EventHandler.OnSaveRestoredStructure();

            Assert.Equal(5, Amount(wood));
            Assert.True(bridge.repairedObj.activeSelf);
            Assert.False(bridge.beforeObj.activeSelf);
            Assert.True(bridge.upgradedCols[0].enabled);
            Assert.Equal(new[] { "BridgeTrue" }, upgraded);
            Assert.Equal("Bridge Repaired", title.text);
            Assert.True(SaveManager.restoredStrucures.structures[new SerializableVector3(new Vector3(4, 0, 7))]);
        }

        [Fact]
        public void DoorUnlockFiresReactionsButLoadUnlockOnlyRestoresState()
        {
            UnlockableDoor door = Ui<UnlockableDoor>("Door");
            door.anim = door.gameObject.AddComponent<Animator>();
            door.turnOffObjects = new[] { new GameObject("Bars") };
            door.turnOnObjects = new[] { new GameObject("Open") };
            door.turnOnObjects[0].SetActive(false);
            int reactions = 0;
            door.onUnlock.AddListener(() => reactions++);

            // LoadUnlock is expected to set InstantUnlock and swap the object sets without
            // invoking onUnlock, so reactions stays 0.
            door.LoadUnlock();
            Assert.Equal(0, reactions);
            Assert.True(door.anim.GetBool("InstantUnlock"));
            Assert.False(door.turnOffObjects[0].activeSelf);
            Assert.True(door.turnOnObjects[0].activeSelf);

            door.Unlock();
            Assert.Equal(1, reactions);
            Assert.True(door.anim.GetBool("Unlock"));
        }
    }
}
