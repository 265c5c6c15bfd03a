/*
 * Checks that picking the second style in the build menu's dropdown rebuilds both the build list
 * and the farming list in that style. After one frame the build list holds 17 buttons, and every
 * one of them, like the farming button, shows Stone.
 */
using System.Linq;
using Game.Tests.StartJobs;
using UnityEngine;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildMenuTests : IslandTest
    {
        [Fact]
        public void ChoosingAStyleInTheDropdownRebuildsTheBuildListInThatStyle()
        {
            Play();
            Program.Press("Edit");
            Building_UI ui = Object.FindObjectOfType<Building_UI>();

            ui.styleDropdown.value = 1;
            Engine.Step(0.05f);

            UI_BuildingButton[] buttons = ui.buildListHolder.GetComponentsInChildren<UI_BuildingButton>();
            Assert.Equal(17, buttons.Length);
            Assert.All(buttons, b => Assert.Equal("Stone", b.curStyle.name));
            Assert.Equal("Stone", ui.farmingListHolder.GetComponentInChildren<UI_BuildingButton>().curStyle.name);
            Assert.Equal("", errors);
        }
    }
}
