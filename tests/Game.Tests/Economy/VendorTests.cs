using UnityEngine;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class VendorTests : EconomyTest
    {
        private static ItemProfile Stock(string name)
        {
            ItemProfile item = ScriptableObject.CreateInstance<ItemProfile>();
            item.name = name;
            GameObject shown = new GameObject(name + "Display");
            shown.SetActive(false);
            item.worldItem = shown.AddComponent<WorldItem>();
            return item;
        }

        [Fact]
        public void VendorShowsNextGroupOnceItsTimePassesAfterAPurchase()
        {
            LoadIsland(10.1f, 1f);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            ItemProfile axe = Stock("Axe"), pick = Stock("Pick"), elsewhere = Stock("Rod");
            db.weaponDB = ScriptableObject.CreateInstance<WeaponDataBase>();
            db.weaponDB.weapons = new ItemEntry { { axe, new WeaponDBInfo(false, false) }, { pick, new WeaponDBInfo(false, false) }, { elsewhere, new WeaponDBInfo(false, false) } };
            Transform spot = new GameObject("Spot").transform;
            Vendor vendor = null;
            Engine.Build(() =>
            {
                vendor = Ui<Vendor>("Vendor");
                vendor.vendorItems = new VendorItemGroups();
                vendor.vendorItems.Add(VendorItemType.Weapon, new ItemGroupWrapper
                {
                    spawnLocations = new[] { spot },
                    groups = new[]
                    {
                        new ItemVendorGroup { items = new[] { axe } },
                        new ItemVendorGroup { items = new[] { pick }, timeToUnlock = new TimeData(0, 0, 0, 1f) }
                    }
                });
                vendor.npcScript = Ui<NPC>("Trader");
                vendor.npcScript.npcProfile = ScriptableObject.CreateInstance<NPCProfile>();
                vendor.npcScript.npcProfile.purchaseSentences = new[] { "Enjoy the [item]!" };
                vendor.npcScript.npcProfile.purchaseAnims = new AnimActionType[0];
                vendor.npcScript.npcUI = Scenes.Wire(Ui<NPCUI>("TraderUI"));
                vendor.npcScript.npcUI.uiDialogueGroup.SetActive(false);
            });

            DataBase_Manager.UnlockWeapon(elsewhere);
            EventHandler.OnLoadMiscLevelInfo();
            Assert.Equal("AxeDisplay(Clone)", spot.GetChild(0).name);

            DataBase_Manager.UnlockWeapon(axe);
            Assert.Equal("Enjoy the Axe!", vendor.npcScript.npcUI.remarkSentence.text);
            Engine.Run(1.5f, 0.05f);
            Assert.Equal("AxeDisplay(Clone)", spot.GetChild(0).name);
            Engine.Run(2f, 0.05f);
            Assert.Equal("PickDisplay(Clone)", spot.GetChild(0).name);
            Assert.Equal(1, spot.childCount);
        }
    }
}
