using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildMenuTests : EngineTest
    {
        [Fact]
        public void ChoosingAStyleInTheDropdownRebuildsTheBuildListInThatStyle()
        {
            BuildWorld.Make(20);
            Building_UI ui = null;
            Engine.Build(() =>
            {
                Player_BuildingController controller = new GameObject("BuildController").AddComponent<Player_BuildingController>();
                ui = new GameObject("BuildUI").AddComponent<Building_UI>();
                ui.buildListHolder = new GameObject("Build").transform;
                ui.craftListHolder = new GameObject("Craft").transform;
                ui.farmingListHolder = new GameObject("Farm").transform;
                ui.decoListHolder = new GameObject("Deco").transform;
                ui.costGroupParent = new GameObject("Costs");
                new GameObject("Title").transform.SetParent(ui.costGroupParent.transform);
                ui.styleDropdown = new GameObject("Styles").AddComponent<TMP_Dropdown>();
                ui.styleDropdown.AddOptions(new System.Collections.Generic.List<string> { "Wood", "Stone", "Ornate" });
                ui.styleDropdown.onValueChanged.AddListener(_ => ui.UpdateBuildList());
                UI_BuildingButton slot = new GameObject("Slot").AddComponent<UI_BuildingButton>();
                slot.buildIcon = slot.gameObject.AddComponent<Image>();
                slot.highlightHover = new GameObject("Hover").AddComponent<Image>();
                slot.lockedIcon = new GameObject("Lock");
                slot.styleLibrary = BuildWorld.FoundationPrefab.styleLibrary;
                controller.buildUI = ui;
                controller.UISlotPrefab = slot.gameObject;
                controller.baseBuildingItems = new PlaceableObject[] { BuildWorld.FoundationPrefab };
            });
            Engine.Step(0.05f);

            ui.styleDropdown.value = 1;
            Engine.Step(0.05f);

            UI_BuildingButton button = Assert.Single(ui.buildListHolder.GetComponentsInChildren<UI_BuildingButton>());
            Assert.Equal("Stone", button.curStyle.name);
            Assert.Same(BuildWorld.FoundationPrefab, button.item);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }
    }
}
