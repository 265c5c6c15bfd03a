using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Weapon rack display, its save and load, and the weapon database behind it (J34).</summary>
    public class WeaponRackTests : EngineTest
    {
        private static ItemProfile Weapon(string name, ItemGroup group)
        {
            var item = ScriptableObject.CreateInstance<ItemProfile>();
            // ItemProfile's own name member hides Object.name, so both are set.
            item.name = ((Object)item).name = name;
            item.itemGroup = group;
            item.worldItem = EnemyRig.Prefab(name).AddComponent<WorldItem>();
            // The back-reference lets the check after loading read which profile a display holds.
            item.worldItem.thisItem = item;
            return item;
        }

        [Fact]
        public void RackListsUnlockedWeaponsPerPageDisplaysOneAndReloadsItFromTheSave()
        {
            var axe = Weapon("Axe", ItemGroup.Axe);
            var pick = Weapon("Pick", ItemGroup.Pickaxe);
            var lockedAxe = Weapon("Great Axe", ItemGroup.Axe);
            var db = ScriptableObject.CreateInstance<WeaponDataBase>();
            // Only axe and pick are expected in the rack, so Great Axe's flags must keep it out
            // after SetToStartingValues.
            db.weapons = new ItemEntry { { axe, new WeaponDBInfo(false, false) }, { pick, new WeaponDBInfo(false, false) }, { lockedAxe, new WeaponDBInfo(false, true) } };
            db.defaultItems = new ItemEntry { { axe, new WeaponDBInfo(true, true) }, { pick, new WeaponDBInfo(true, true) } };
            db.SetToStartingValues();
            var slot = EnemyRig.Prefab("Slot").AddComponent<ItemSlot>();
            slot.icon = slot.gameObject.AddComponent<Image>();
            // Gives the display save a level entry for the active scene.
            SaveManager.activeSave.levels[SaveManager.activeSceneName] = new LevelData();

            WeaponRackController rack = null;
            Engine.Build(() =>
            {
                new GameObject("DB").AddComponent<DataBase_Manager>().weaponDB = db;
                var go = new GameObject("Rack");
                go.transform.position = new Vector3(3, 0, 7);
                rack = go.AddComponent<WeaponRackController>();
                rack.dataBase = db;
                rack.canvasParentGroup = new GameObject("Canvas");
                rack.popupMenu = new GameObject("Popup").AddComponent<ItemPopupMenu>();
                rack.occluder = new GameObject("House").AddComponent<Occluder>();
                rack.slotPrefab = slot;
                // Pages and page parents are parallel arrays: slot items of group i go under
                // pageParents[i].
                rack.storagePages = new[] { ItemGroup.Axe, ItemGroup.Pickaxe };
                rack.pageParents = new[] { new GameObject("AxePage").transform, new GameObject("PickPage").transform };
                rack.displayPoints = new[] { new GameObject("Point0").transform, new GameObject("Point1").transform };
                rack.displayItems = new WorldItem[2];
            });
            Engine.Step(1f / 30f);

            rack.OpenUI();
            Assert.True(rack.canvasParentGroup.activeSelf);
            Assert.Equal(new[] { axe, pick }, rack.itemSlots.ConvertAll(s => s.item));
            Assert.Same(rack.pageParents[1], rack.itemSlots[1].transform.parent);

            // The selection is set on the popup's statics before DisplayItem(1) places that item
            // at point 1.
            ItemPopupMenu.selectedSlot = rack.itemSlots[1];
            ItemPopupMenu.selectedItem = pick;
            rack.DisplayItem(1);
            Assert.Same(rack.displayPoints[1], rack.displayItems[1].transform.parent);
            Assert.Same(rack, rack.displayItems[1].weaponRack);
            rack.CloseUI();
            Assert.False(rack.canvasParentGroup.activeSelf);

            EventHandler.OnSaveDisplayRacks();
            // Removing the display means only the load can bring it back.
            Object.Destroy(rack.displayItems[1].gameObject);
            rack.displayItems[1] = null;
            // Destroy takes effect at the end of the frame, so a step is needed before loading.
            Engine.Step(1f / 30f);
            EventHandler.OnLoadDisplayRacks();
            Assert.Equal(pick, rack.displayItems[1].thisItem);
            Assert.True(rack.displayItems[1].gameObject.activeInHierarchy);
            Assert.Null(rack.displayItems[0]);

            // Saving after the display is gone records an empty point, so the load leaves it null.
            Object.Destroy(rack.displayItems[1].gameObject);
            Engine.Step(1f / 30f);
            EventHandler.OnSaveDisplayRacks();
            EventHandler.OnLoadDisplayRacks();
            Assert.Null(rack.displayItems[1]);
        }
    }
}
