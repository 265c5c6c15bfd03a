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
        private Cost wood;

        /// <summary>The island with 80 wood in the pouch, in edit mode.</summary>
        private void PlayInEditMode()
        {
            Play();
            wood = BuildingJobs.BuildWorld.IslandWood(80);
            Program.Press("Edit");
        }

        /// <summary>Hovers the piece's button in the build menu and clicks it, which starts its preview.</summary>
        private static void Choose(string piece)
        {
            UI_BuildingButton button = Object.FindObjectOfType<Building_UI>().GetComponentsInChildren<UI_BuildingButton>().Single(b => b.item.name == piece);
            button.OnPointerEnter(new PointerEventData(EventSystem.current));
            InputState.Change(Cursor_Manager.Instance.currentMouse.leftButton, 1f);
            Engine.Step(1f / 30f);
            InputState.Change(Cursor_Manager.Instance.currentMouse.leftButton, 0f);
            button.OnPointerExit(new PointerEventData(EventSystem.current));
            Assert.Equal(piece, ConstructionPreviewer.previewTarget.name);
        }

        /// <summary>Moves the pointer onto the world point and places the chosen piece there; returns the piece placed.</summary>
        private static T Place<T>(Vector3 at) where T : Construct
        {
            InputState.Change(Cursor_Manager.Instance.currentMouse, new MouseState { position = Camera.main.WorldToScreenPoint(at), delta = Vector2.one });
            Engine.Step(1f / 30f);
            Assert.True(ConstructionPreviewer.instance.canBuild, ConstructionPreviewer.previewTarget.name + " at " + at);
            T[] before = Object.FindObjectsOfType<T>();
            int wood = Wood;
            Program.Press("Place");
            Assert.Equal(wood - ConstructionPreviewer.previewTarget.currentStyle.cost[0].amount, Wood);
            return Object.FindObjectsOfType<T>().Single(p => p.building && !before.Contains(p));
        }

        /// <summary>The helpers the previewer shows for the chosen piece to snap to.</summary>
        private static int Helpers => Object.FindObjectsOfType<BuildCollider>().Count(c => c.gameObject.activeInHierarchy && !c.destroying);

        [Fact]
        public void AFoundationsEdgesTakeWallsAWindowAndAnArchwayWhichTakeACeilingAndItARoofWithStairsUpToItAllPaidFor()
        {
            PlayInEditMode();
            Choose("Foundation");
            Foundation foundation = Place<Foundation>(Player.Instance.transform.position + new Vector3(-3f, 0f, -3f));
            Transform f = foundation.transform;

            Choose("Wall");
            Assert.Equal(4, Helpers);
            Wall wall = Place<Wall>(f.TransformPoint(new Vector3(0f, 2.6f, 1.5f)));
            Assert.True(Vector3.Distance(f.TransformPoint(new Vector3(0f, 0.5f, 1.5f)), wall.transform.position) < 0.01f);
            Assert.Equal(3, Helpers);
            Wall back = Place<Wall>(f.TransformPoint(new Vector3(1.5f, 2.6f, 0f)));
            Assert.Equal(90f, back.transform.eulerAngles.y - f.eulerAngles.y, 3);
            Choose("Window");
            Window window = Place<Window>(f.TransformPoint(new Vector3(0f, 2.6f, -1.5f)));
            Choose("Archway");
            Assert.Equal(1, Helpers);
            Archway archway = Place<Archway>(f.TransformPoint(new Vector3(-1.5f, 2.6f, 0f)));
            Assert.True(Vector3.Distance(f.TransformPoint(new Vector3(-1.5f, 0.5f, 0f)), archway.transform.position) < 0.01f);

            Choose("Straight Stairs");
            Stairs stairs = Place<Stairs>(f.TransformPoint(new Vector3(0f, 2.1f, 0f)));
            Choose("Ceiling");
            Ceiling ceiling = Place<Ceiling>(f.TransformPoint(new Vector3(0f, 2.95f, 0f)));
            Assert.True(Vector3.Distance(f.TransformPoint(new Vector3(0f, 3f, 0f)), ceiling.transform.position) < 0.01f);
            Choose("Roof");
            Roof roof = Place<Roof>(f.TransformPoint(new Vector3(0f, 5.4f, 0f)));
            Assert.True(Vector3.Distance(ceiling.transform.position, roof.transform.position) < 0.01f);

            Building house = foundation.building;
            Assert.Equal(new[] { 6, 1, 1, 0 }, house.floorManagers.Select(floor => floor.constructs.Count));
            Assert.Equal((1, 2, 0), (ceiling.floorNum, roof.floorNum, stairs.floorNum));
            Assert.Equal("", errors);
        }
    }
}
