/*
 * Builds a house through the build menu the way a player does, then checks how each piece snapped,
 * which building and floor it joined, how the floors fade, and what a save keeps. PlayInEditMode
 * gives the island wood and enters edit mode. Choose hovers a menu button and clicks it to start
 * that piece's preview. Place moves the mouse onto a world point, presses Place, checks that the
 * piece's first cost was paid, and returns the one new piece. BuildHouse chains these steps,
 * aiming each piece at a point in the first foundation's local space, so the checks hold whichever
 * way the foundation faces.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>A house built from `play`'s island with the build menu alone: each piece snaps where its connections say.</summary>
    public class HouseTests : IslandTest
    {
        /// <summary>The island with the pouch full of wood, in edit mode.</summary>
        private static void PlayInEditMode()
        {
            Play();
            // Gives the island 80 wood, enough to pay for every piece BuildHouse places.
            BuildingJobs.BuildWorld.IslandWood(80);
            Program.Press("Edit");
        }

        /// <summary>The piece's button in the build menu.</summary>
        private static UI_BuildingButton Button(string piece)
        {
            // Buttons are matched on their item's name, and Single fails if the menu has no such
            // button or more than one.
            return Object.FindObjectOfType<Building_UI>().GetComponentsInChildren<UI_BuildingButton>().Single(b => b.item.name == piece);
        }

        /// <summary>Hovers the piece's button in the build menu and clicks it, which starts its preview.</summary>
        private static void Choose(string piece)
        {
            UI_BuildingButton button = Button(piece);
            // The pointer enters the button before the left button goes down for one 1/30 s step
            // and comes back up, so the click lands on this button.
            button.OnPointerEnter(new PointerEventData(EventSystem.current));
            InputState.Change(Cursor_Manager.Instance.currentMouse.leftButton, 1f);
            Engine.Step(1f / 30f);
            InputState.Change(Cursor_Manager.Instance.currentMouse.leftButton, 0f);
            // The pointer leaves afterwards so the hover does not carry over to the next Choose.
            button.OnPointerExit(new PointerEventData(EventSystem.current));
            Assert.Equal(piece, ConstructionPreviewer.previewTarget.name);
        }

        /// <summary>Moves the pointer onto the world point and places the chosen piece there; returns the piece placed.</summary>
        private static T Place<T>(Vector3 at) where T : Construct
        {
            // The mouse is set to the screen point of the world target, with a non-zero delta as a
            // moving mouse reports.
            InputState.Change(Cursor_Manager.Instance.currentMouse, new MouseState { position = Camera.main.WorldToScreenPoint(at), delta = Vector2.one });
            Engine.Step(1f / 30f);
            // The message names the piece and the target, so a refused placement shows which one
            // failed.
            Assert.True(ConstructionPreviewer.instance.canBuild, ConstructionPreviewer.previewTarget.name + " at " + at);
            // The pieces of type T that exist beforehand are recorded, so the new one can be
            // picked out after placing.
            T[] before = Object.FindObjectsOfType<T>();
            int wood = Wood;
            Program.Press("Place");
            // Wood must drop by exactly the amount in the chosen style's first cost entry.
            Assert.Equal(wood - ConstructionPreviewer.previewTarget.currentStyle.cost[0].amount, Wood);
            // Only a piece that is new and belongs to a building counts, and Single fails unless
            // there is exactly one.
            return Object.FindObjectsOfType<T>().Single(p => p.building && !before.Contains(p));
        }

        /// <summary>The helpers the previewer shows for the chosen piece to snap to.</summary>
        private static int Helpers => Object.FindObjectsOfType<BuildCollider>().Count(c => c.gameObject.activeInHierarchy && !c.destroying);

        /// <summary>
        /// Builds the house from the build menu: a foundation beside the player, walls on two edges, a window and an archway on
        /// the others, straight stairs in it, a ceiling on the walls and a roof on the ceiling. Returns the pieces in that order.
        /// </summary>
        private static Construct[] BuildHouse()
        {
            Choose("Foundation");
            // The foundation goes 3 units back and 3 to the side of the player, away from where
            // the player stands.
            Foundation foundation = Place<Foundation>(Player.Instance.transform.position + new Vector3(-3f, 0f, -3f));
            Transform f = foundation.transform;
            Choose("Wall");
            // Choosing a wall shows four snap helpers, one per free foundation edge; placing a
            // wall leaves three.
            Assert.Equal(4, Helpers);
            // Edge pieces are aimed 2.6 up, well above the 0.5 height they are expected to snap
            // to, so the position comes from the snap and not from the aim.
            Wall wall = Place<Wall>(f.TransformPoint(new Vector3(0f, 2.6f, 1.5f)));
            Assert.Equal(3, Helpers);
            Wall back = Place<Wall>(f.TransformPoint(new Vector3(1.5f, 2.6f, 0f)));
            Choose("Window");
            Window window = Place<Window>(f.TransformPoint(new Vector3(0f, 2.6f, -1.5f)));
            Choose("Archway");
            // After two walls and the window only one edge is free, so the archway is offered a
            // single helper.
            Assert.Equal(1, Helpers);
            Archway archway = Place<Archway>(f.TransformPoint(new Vector3(-1.5f, 2.6f, 0f)));
            Choose("Straight Stairs");
            // The stairs are aimed at the foundation's centre.
            Stairs stairs = Place<Stairs>(f.TransformPoint(new Vector3(0f, 2.1f, 0f)));
            Choose("Ceiling");
            Ceiling ceiling = Place<Ceiling>(f.TransformPoint(new Vector3(0f, 2.95f, 0f)));
            Choose("Roof");
            Roof roof = Place<Roof>(f.TransformPoint(new Vector3(0f, 5.4f, 0f)));
            return new Construct[] { foundation, wall, back, window, archway, stairs, ceiling, roof };
        }

        [Fact]
        public void AFoundationsEdgesTakeWallsAWindowAndAnArchwayWhichTakeACeilingAndItARoofWithStairsUpToItAllPaidFor()
        {
            PlayInEditMode();
            Construct[] house = BuildHouse();

            Transform f = house[0].transform;
            // These are the expected local snap points for wall, back, window, archway, stairs,
            // ceiling and roof: the four edges sit 1.5 from the centre at height 0.5, the stairs
            // at the centre, and the ceiling and roof both at height 3.
            Vector3[] snaps = { new Vector3(0f, 0.5f, 1.5f), new Vector3(1.5f, 0.5f, 0f), new Vector3(0f, 0.5f, -1.5f), new Vector3(-1.5f, 0.5f, 0f), new Vector3(0f, 0.5f, 0f), new Vector3(0f, 3f, 0f), new Vector3(0f, 3f, 0f) };
            for (int i = 0; i < snaps.Length; i++)
            {
                // snaps[i] pairs with house[i + 1] because house[0] is the foundation itself, and
                // a miss of a centimetre or more fails.
                Assert.True(Vector3.Distance(f.TransformPoint(snaps[i]), house[i + 1].transform.position) < 0.01f, house[i + 1].name);
            }
            // Each edge piece's yaw is taken relative to the foundation and wrapped into 0–360 by
            // Mathf.Repeat, so a difference of −90 reads as 270; the four edges face 0, 90, 180
            // and 270.
            Assert.Equal(new[] { 0f, 90f, 180f, 270f }, house.Skip(1).Take(4).Select(edge => Mathf.Round(Mathf.Repeat(edge.transform.eulerAngles.y - f.eulerAngles.y, 360f))));
            // The top of the stairs' first collider must match the ceiling's height to 3 decimals,
            // so the stairs reach the ceiling.
            Assert.Equal(house[6].transform.position.y, house[5].meshObject.colliders[0].bounds.max.y, 3);
            Building building = house[0].building;
            Assert.All(house, piece => Assert.Same(building, piece.building));
            // Floor 0 holds six pieces (the foundation, four edges and the stairs), floor 1 the
            // ceiling, floor 2 the roof, and floor 3 nothing.
            Assert.Equal(new[] { 6, 1, 1, 0 }, building.floorManagers.Select(floor => floor.constructs.Count));
            Assert.Equal((0, 1, 2), (house[5].floorNum, house[6].floorNum, house[7].floorNum));
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheFloorTogglesHideTheHousesUpperFloorsAndItsRoofFadesWhileThePlayerIsUnderIt()
        {
            PlayInEditMode();
            Construct[] house = BuildHouse();
            Building building = house[0].building;
            Program.Press("Back");
            // The first floor toggle is clicked directly with a left-button pointer event after
            // leaving placement with Back.
            Object.FindObjectOfType<BuildingFadeToggle>().toggleFloors[0].OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            Program.Run(1f);
            // With that toggle, the floor-0 foundation and wall stay at alpha 0, while the ceiling
            // and roof on floors 1 and 2 go to alpha 1.
            Assert.Equal(new[] { 0f, 0f, 1f, 1f }, new[] { house[0], house[1], house[6], house[7] }.Select(piece => piece.occluder.alpha));
            Program.Press("Back");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);

            // The player is moved onto the foundation, 1 unit in from its centre on both axes and
            // at floor height.
            PlayerInfo.motor.SetPositionAndRotation(house[0].transform.TransformPoint(new Vector3(1f, 0.5f, 1f)), Quaternion.identity);
            Program.Run(1f);
            Assert.Same(building, PlayerInfo.currentBuilding);
            Assert.True(Building.playerUnderRoof);
            // Inside the house, floor 0 targets a fade of 0 and floors 1 and 2 a fade of 1.
            Assert.Equal(new[] { 0f, 1f, 1f }, building.floorManagers.Take(3).Select(floor => floor.targetFade));
            PlayerInfo.motor.SetPositionAndRotation(house[0].transform.TransformPoint(new Vector3(1f, 3f, 1f)), Quaternion.identity);
            Program.Run(1f);
            // Raised to height 3 the player is on floor 1, so that floor's fade target drops to 0
            // and only the roof's floor stays at 1.
            Assert.Equal(1, Building.playerFloorLevel);
            Assert.Equal(new[] { 0f, 0f, 1f }, building.floorManagers.Take(3).Select(floor => floor.targetFade));
            Assert.Equal((0f, 1f), (house[6].occluder.alpha, house[7].occluder.alpha));
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheSaveKeepsTheHouseWithEachPieceOnItsFloor()
        {
            PlayInEditMode();
            Construct[] house = BuildHouse();
            // Each piece is recorded as name, floor and world position, so pieces are compared
            // after reloading without keeping object references.
            string[] built = house.Select(piece => piece.name + " " + piece.floorNum + " " + piece.transform.position).ToArray();

            Program.Play(Program.ToMenu(), "Alpha");
            Program.Run(0.5f);
            // The loaded building is the only one with any pieces on its floors.
            Building loaded = Object.FindObjectsOfType<Building>().Single(b => b.floorManagers.Any(floor => floor.constructs.Count > 0));
            // Both lists are sorted before comparing, so the reloaded order does not matter.
            Assert.Equal(built.OrderBy(p => p), loaded.floorManagers.SelectMany(floor => floor.constructs).Select(piece => piece.name + " " + piece.floorNum + " " + piece.transform.position).OrderBy(p => p));
            Assert.IsType<Roof>(loaded.floorManagers[2].constructs.Single());
            Assert.Equal("", errors);
        }

        [Fact]
        public void ThePiecesBlueprintsTeachSnapOntoFoundationsFarmsWallsAndHatchesOnceLearnt()
        {
            PlayInEditMode();
            // Baywindow starts locked, shown by its locked icon.
            Assert.True(Button("Baywindow").lockedIcon.activeSelf);
            foreach (string piece in new[] { "Baywindow", "Balcony", "Skylight", "Hatch", "Ladder", "Railing", "RalingHalf", "Gate", "FoundationSteps", "LatticeFarm", "RooftopFarm", "Farm" })
            {
                // Each piece is unlocked through the construct-unlock event under its name plus
                // "Styles".
                EventHandler.OnUnlockConstruct(piece + "Styles");
            }
            Assert.False(Button("Baywindow").lockedIcon.activeSelf);
            Choose("Foundation");
            Foundation a = Place<Foundation>(Player.Instance.transform.position + new Vector3(-3f, 0f, -3f));
            Transform f = a.transform;
            // A second foundation is placed 2.5 to the side, and a farm on the other side, so the
            // table below can snap pieces onto them as well.
            Place<Foundation>(f.TransformPoint(new Vector3(2.5f, 0.5f, 0f)));
            Choose("Farm");
            Place<FarmTerrain>(f.TransformPoint(new Vector3(-2.5f, 0.5f, 0f)));
            (string, Vector3, Vector3)[] pieces =
            {
                ("Baywindow", new Vector3(0f, 2.6f, 1.5f), new Vector3(0f, 0.5f, 1.5f)),
                ("Railing", new Vector3(1.5f, 1.6f, 0f), new Vector3(1.5f, 0.5f, 0f)),
                ("RalingHalf", new Vector3(0f, 1.6f, -1.5f), new Vector3(0f, 0.5f, -1.5f)),
                ("Gate", new Vector3(-1.5f, 1.6f, 0f), new Vector3(-1.5f, 0.5f, 0f)),
                ("FoundationSteps", new Vector3(0f, 0.4f, -2f), new Vector3(0f, 0f, -1.5f)),
                ("Ladder", new Vector3(0f, 2.1f, 0f), new Vector3(0f, 0.5f, 0f)),
                ("Hatch", new Vector3(0f, 2.95f, 0f), new Vector3(0f, 3f, 0f)),
                ("Balcony", new Vector3(0f, 2.95f, 3f), new Vector3(0f, 3f, 3f)),
                ("RooftopFarm", new Vector3(0f, 3.9f, 0f), new Vector3(0f, 3.5f, 0f)),
                ("Wall", new Vector3(3f, 2.6f, -1.5f), new Vector3(3f, 0.5f, -1.5f)),
                ("Skylight", new Vector3(3f, 2.95f, 0f), new Vector3(3f, 3f, 0f)),
                ("LatticeFarm", new Vector3(-3f, 2.6f, -1.5f), new Vector3(-3f, 0.5f, -1.5f)),
            };
            // Each tuple holds the piece, the local point to aim at, and the local point it must
            // snap to.
            foreach ((string name, Vector3 aim, Vector3 snap) in pieces)
            {
                // 8 more wood is given before every piece so each placement can be paid for.
                BuildingJobs.BuildWorld.IslandWood(8);
                Choose(name);
                Construct piece = Place<Construct>(f.TransformPoint(aim));
                // The message shows the local point where the piece ended up.
                Assert.True(Vector3.Distance(f.TransformPoint(snap), piece.transform.position) < 0.01f, name + " at " + f.InverseTransformPoint(piece.transform.position));
                // Pieces snapped onto the second foundation or the farm must still join the first
                // foundation's building.
                Assert.Same(a.building, piece.building);
            }
            // Floor 0 counts the two foundations, the farm and the eight table pieces snapped at
            // heights 0 to 0.5, which makes 11; floor 1 holds Hatch, Balcony, RooftopFarm and
            // Skylight, which makes 4.
            Assert.Equal(new[] { 11, 4, 0, 0 }, a.building.floorManagers.Select(floor => floor.constructs.Count));
            Assert.Equal("", errors);
        }
    }
}
