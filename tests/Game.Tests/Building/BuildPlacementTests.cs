/*
 * Drives the construction previewer directly, without the island. BuildWorld.Make gives a player
 * holding a set amount of wood over flat ground, PointAt aims a top-down camera at a ground point,
 * and ActivatePreview followed by PlaceBuilding builds the piece under the cursor. Each test
 * checks where the piece lands, what it joins and what it cost. From the asserts, a plain
 * foundation costs 5 wood, a crate 2, a farm plot 3 and a fence 1.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildPlacementTests : EngineTest
    {
        [Fact]
        public void PlacingAFoundationChargesItAndSnapsTheNextIntoTheSameBuilding()
        {
            Player_ResourceManager wallet = BuildWorld.Make(20);
            ConstructionPreviewer previewer = BuildWorld.MakePreviewer();
            BuildWorld.PointAt(0, 0);
            previewer.ActivatePreview(BuildWorld.FoundationPrefab, BuildWorld.FoundationPrefab.styleLibrary.styles[0]);
            previewer.PlaceBuilding();
            Engine.Step(0.05f);

            // With the cursor at x 2.5 the second piece lands at x 3, beside the first, and joins
            // the first piece's building instead of starting a second one.
            BuildWorld.PointAt(2.5f, 0.5f);
            // The frame lets the previewer catch up with the moved cursor before the second
            // placement.
            Engine.Step(0.05f);
            previewer.PlaceBuilding();

            Building building = Object.FindObjectsOfType<Building>().Single();
            Assert.Equal(2, building.floorManagers[0].constructs.Count);
            Assert.True(Vector3.Distance(new Vector3(3, 0.7f, 0), building.floorManagers[0].constructs[1].transform.position) < 1e-4f);
            // Two plain foundations at 5 each: 20 - 10 = 10.
            Assert.Equal(10, wallet.resources[0].amount);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AnUnaffordablePieceIsNotPlacedAndNoPreviewIsLeftBehind()
        {
            Player_ResourceManager wallet = BuildWorld.Make(7);
            ConstructionPreviewer previewer = BuildWorld.MakePreviewer();
            BuildWorld.PointAt(0, 0);
            // The second style costs more than 7 wood, so canBuild is false and the PlaceBuilding
            // call that follows must place nothing and charge nothing.
            previewer.ActivatePreview(BuildWorld.FoundationPrefab, BuildWorld.FoundationPrefab.styleLibrary.styles[1]);
            Assert.False(previewer.canBuild);
            previewer.PlaceBuilding();

            // An affordable preview is opened and then the state leaves Building; the last assert
            // checks that no ghost named Foundation is left behind.
            previewer.ActivatePreview(BuildWorld.FoundationPrefab, BuildWorld.FoundationPrefab.styleLibrary.styles[0]);
            EventHandler.OnStateChange(States.Building, States.Grounded);
            Engine.Step(0.05f);

            Assert.Empty(Object.FindObjectsOfType<Building>());
            Assert.Equal(7, wallet.resources[0].amount);
            Assert.DoesNotContain(Object.FindObjectsOfType<MeshRenderer>(), r => r.name == "Foundation");
        }

        [Fact]
        public void ADecorationTurnsInEighthsRestsOnAFoundationAndGoesWithIt()
        {
            Player_ResourceManager wallet = BuildWorld.Make(10);
            // Place sets the foundation down directly and charges nothing, so the whole drop in
            // wood comes from the crate.
            Foundation foundation = BuildWorld.Place(new Vector3(0, 0.7f, 0));
            Decoration crate = (Decoration)BuildingManager.decorationLibrary["Crate"];
            ConstructionPreviewer previewer = BuildWorld.MakePreviewer();
            Engine.Step(0.05f);
            BuildWorld.PointAt(0.5f, 0.5f);
            previewer.ActivatePreview(crate, crate.styleLibrary.styles[0]);
            // One rotation step turns a decoration 45 degrees, an eighth of a turn; a free
            // foundation's step further down is 90.
            previewer.RotatePreviewObject(1);
            previewer.PlaceBuilding();

            Decoration placed = Assert.Single(foundation.floor.decorations);
            Assert.Equal(45f, placed.transform.eulerAngles.y, 3);
            // 10 - 2 for the crate = 8.
            Assert.Equal(8, wallet.resources[0].amount);

            // Deleting the foundation takes its decoration with it and refunds both: 8 + 5 + 2 =
            // 15.
            foundation.Delete();
            Engine.Step(0.05f);
            // The previewer's own target is left out of the count, since it is a Decoration object
            // as well.
            Assert.Empty(Object.FindObjectsOfType<Decoration>().Where(d => d != ConstructionPreviewer.previewTarget));
            Assert.Equal(15, wallet.resources[0].amount);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AFarmPlotSnapsToAFoundationJoinsItsBuildingAndOpensItsDrySoil()
        {
            Player_ResourceManager wallet = BuildWorld.Make(10);
            Foundation foundation = BuildWorld.Place(new Vector3(0, 0.7f, 0));
            FarmTerrain farm = (FarmTerrain)BuildingManager.constructLibrary["Farm"];
            ConstructionPreviewer previewer = BuildWorld.MakePreviewer();
            Engine.Step(0.05f);
            // The farm plot snaps beside the foundation at x 3, as a second foundation would, and
            // becomes the floor's second construct.
            BuildWorld.PointAt(2.5f, 0.5f);
            previewer.ActivatePreview(farm, farm.styleLibrary.styles[0]);
            previewer.PlaceBuilding();
            Engine.Step(0.05f);

            FarmTerrain placed = Assert.IsType<FarmTerrain>(foundation.floor.constructs[1]);
            Assert.True(Vector3.Distance(new Vector3(3, 0.7f, 0), placed.transform.position) < 1e-4f);
            FarmPlot plot = placed.GetComponent<FarmPlot>();
            // A placed plot starts dry with its unwatered material and its plant zone switched on,
            // while the preview ghost's plant zone stays off.
            Assert.Same(plot.unWatered, plot.soil.sharedMaterial);
            Assert.True(placed.GetComponentInChildren<PlantZone>(true).gameObject.activeSelf);
            Assert.False(ConstructionPreviewer.previewTarget.GetComponentInChildren<PlantZone>(true).gameObject.activeSelf);
            // 10 - 3 for the farm plot = 7.
            Assert.Equal(7, wallet.resources[0].amount);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AFreeFoundationTurnsInQuartersAndRisesInStepsWithinItsHeightLimits()
        {
            BuildWorld.Make(10);
            ConstructionPreviewer previewer = BuildWorld.MakePreviewer();
            BuildWorld.PointAt(0, 0);
            previewer.ActivatePreview(BuildWorld.FoundationPrefab, BuildWorld.FoundationPrefab.styleLibrary.styles[0]);
            Transform ghost = previewer.previewGhost.transform;
            // A free foundation rests with its origin at y 0.7 above the ground.
            Assert.Equal(0.7f, ghost.position.y, 4);

            previewer.RotatePreviewObject(1);
            // Height moves in steps of 1 up to a top of 2, so a second step from 1.7 stops at 2,
            // and lowering by 5 stops at the bottom limit of 0.25.
            previewer.ChangePreviewHeight(1);
            Assert.Equal(90f, ghost.eulerAngles.y, 3);
            Assert.Equal(1.7f, ghost.position.y, 4);
            previewer.ChangePreviewHeight(1);
            Assert.Equal(2f, ghost.position.y, 4);
            previewer.ChangePreviewHeight(-5);
            Assert.Equal(0.25f, ghost.position.y, 4);
        }

        [Fact]
        public void AFenceSetsItsPostsOnUnevenGround()
        {
            Player_ResourceManager wallet = BuildWorld.Make(10);
            // A box 10 wide and 1 high, centred at x 5 and y 0, forms a raised step with its top
            // at y 0.5 from x 0 to x 10, while the ground's top is at y 0.
            GameObject step = new GameObject("Step") { layer = LayerMask.NameToLayer("Terrain") };
            step.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
            step.transform.position = new Vector3(5, 0, 0);
            Fence fence = (Fence)BuildingManager.constructLibrary["Fence"];
            ConstructionPreviewer previewer = BuildWorld.MakePreviewer();
            // Aiming at x -0.5 makes the fence straddle the edge of the step: its first post stays
            // on the ground and its second stands on the step.
            BuildWorld.PointAt(-0.5f, 0);
            previewer.ActivatePreview(fence, fence.styleLibrary.styles[0]);
            previewer.PlaceBuilding();

            // The placed fence is the one that belongs to a building, which leaves out the preview
            // ghost.
            Fence placed = Object.FindObjectsOfType<Fence>().Single(f => f.building);
            Assert.Equal(0f, placed.fence.posts[0].position.y, 4);
            Assert.True(placed.fence.posts[1].position.y > 0.4f);
            // 10 - 1 for the fence = 9.
            Assert.Equal(9, wallet.resources[0].amount);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }
    }
}
