using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildEditMenuTests : EngineTest
    {
        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Step(0.05f);
            Input.SetKey(key, false);
            Engine.Run(0.2f, 0.05f);
        }

        [Fact]
        public void TheEditKeyMenuAndTheRadialMenuEachWorkOnThePieceTheyOpenOn()
        {
            Player_ResourceManager wallet = BuildWorld.Make(20);
            Foundation near = BuildWorld.Place(new Vector3(0, 0.7f, 0));
            Foundation far = BuildWorld.Place(new Vector3(10, 0.7f, 0));
            InteractableObject iObj = near.gameObject.AddComponent<InteractableObject>();
            iObj.enabled = false;
            iObj.requestedMenu = RadialMenuType.Edit;
            Radial_EditMenu menu = null;
            Radial_PaintMenu paints = null;
            Engine.Build(() =>
            {
                ScreenshotMode shots = new GameObject("Screenshots").AddComponent<ScreenshotMode>();
                shots.postProccess = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
                shots.enabled = false;
                SavesJobs.SavesKit.Pause();
                BuildingEdit edit = new GameObject("BuildingEdit").AddComponent<BuildingEdit>();
                edit.editUIGroup = new GameObject("EditUI");
                edit.buildUIGroup = new GameObject("BuildUI");
                edit.audioSource = edit.gameObject.AddComponent<AudioSource>();
                edit.raycastLayer = LayerMask.GetMask("Construct");
                menu = new GameObject("EditMenu").AddComponent<Radial_EditMenu>();
                EngineTest.Set(menu, "menuType", RadialMenuType.Edit);
                menu.styleButtons = new[] { BuildEditTests.StyleButton(menu.gameObject), BuildEditTests.StyleButton(menu.gameObject) };
                paints = new GameObject("PaintMenu").AddComponent<Radial_PaintMenu>();
                EngineTest.Set(paints, "menuType", RadialMenuType.Paint);
                paints.skinButtons = new[] { BuildEditTests.SkinButton(paints.gameObject), BuildEditTests.SkinButton(paints.gameObject) };
            });
            Engine.Step(0.05f);

            Press(KeyCode.F);
            BuildWorld.PointAt(10, 0);
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
            Input.SetMouseButton(0, true);
            Engine.Step(0.05f);
            Assert.Same(far, menu.styleButtons[1].buildObject);
            Input.SetMouseButton(0, false);
            Press(KeyCode.F);

            iObj.BeginInteraction();
            paints.OpenMenu();
            paints.SetupSkinButtons();
            paints.skinButtons[1].OnPointerEnter(new PointerEventData(EventSystem.current));
            Input.SetMouseButton(1, true);
            Input.SetMouseButton(1, false);
            Engine.Step(0.05f);
            Assert.Equal(("Painted", "Plain", 18), (near.currentSkin.name, far.currentSkin.name, wallet.resources[0].amount));
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }
    }
}
