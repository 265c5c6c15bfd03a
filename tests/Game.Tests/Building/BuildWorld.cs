using System.Linq;
using System.Reflection;
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

namespace Game.Tests.BuildingJobs
{
    /// <summary>The scene parts the building jobs read: the host's player and its wallet, databases, camera, cursor and ground.</summary>
    public static class BuildWorld
    {
        /// <summary>BuildingManager loads its library once per run, so the tests take the prefab and its assets from it.</summary>
        public static Foundation FoundationPrefab => (Foundation)BuildingManager.constructLibrary["Foundation"];

        public static Scriptable_Resource Wood => FoundationPrefab.styleLibrary.styles[0].cost[0].resource;

        public static Player Player => Player.Instance;

        /// <summary>
        /// Sets up the scene with the player holding the given wood (the fixture has already dropped the handlers the last
        /// test's pieces left on the static events), and the static building state goes back to its start values.
        /// </summary>
        public static Player_ResourceManager Make(int wood)
        {
            BackpackProfile pack = ScriptableObject.CreateInstance<BackpackProfile>();
            pack.resourceCapcity = 100;
            ConstructDatabase constructs = ScriptableObject.CreateInstance<ConstructDatabase>();
            constructs.constructs[FoundationPrefab.styleLibrary] = true;
            Player_ResourceManager wallet = null;
            Engine.Build(() =>
            {
                DataBase_Manager db = Scenes.Databases(true);
                db.backPackLevels = new[] { pack };
                db.constructDB = constructs;
                db.enabled = false;
                Scenes.Stats().enabled = false;
                Player body = Scenes.BuildPlayer(Vector3.zero);
                body.GetComponent<KinematicCharacterMotor>().enabled = false;
                body.GetComponent<UnderTerrainChecker>().enabled = false;
                body.enabled = false;
                wallet = body.playerRecources;
                wallet.resources = new[] { new Cost { resource = Wood, amount = wood } };
                wallet.enabled = false;
                GameObject ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Terrain") };
                ground.transform.position = new Vector3(0, -0.5f, 0);
                ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
                Scenes.Cameras();
                Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
            });
            RadialMenu_Base.radialMenus.Clear();
            PlayerInfo.currentBuilding = null;
            Building.globalFadeLevel = 4;
            Building.globalFadeInUse = false;
            Cursor_Manager.Instance.enabled = false;
            Cursor_Manager.Instance.realMouse = Cursor_Manager.Instance.virtualMouse = Mouse.current;
            return wallet;
        }

        /// <summary>
        /// On the host's island: the given wood in the pouch. Returns the pouch's wood.
        /// </summary>
        public static Cost IslandWood(int wood)
        {
            Cost pouch = Player_ResourceManager.Instance.FindMatchingResource(Wood);
            Player_ResourceManager.Instance.AddResource(Wood, wood, false);
            // The paint buttons weigh a skin's cost against the pouch's first resource, which gets as much.
            if (Player_ResourceManager.Instance.resources[0] != pouch)
            {
                Player_ResourceManager.Instance.resources[0].amount += wood;
            }
            return pouch;
        }

        /// <summary>Opens the paint menu on the piece and takes its second skin, hovered and right-clicked as the player does.</summary>
        public static void PaintWithSecondSkin(PlaceableObject piece)
        {
            Radial_PaintMenu paints = (Radial_PaintMenu)RadialMenu_Base.radialMenus[RadialMenuType.Paint];
            piece.iObj.BeginInteraction();
            paints.OpenMenu();
            paints.SetupSkinButtons();
            paints.skinButtons[1].OnPointerEnter(new PointerEventData(EventSystem.current));
            Input.SetMouseButton(1, true);
            Input.SetMouseButton(1, false);
            Engine.Step(0.05f);
        }

        /// <summary>Puts the mouse over the ground point (x, z) and moves it, as the player would.</summary>
        public static void PointAt(float x, float z)
        {
            Camera.main.transform.position = new Vector3(x, 20, z);
            InputState.Change(Mouse.current, new MouseState { position = new Vector2(Screen.width / 2f, Screen.height / 2f), delta = Vector2.one });
        }

        /// <summary>A foundation in a new building, the given distance ahead of the island's player, its top at the player's feet.</summary>
        public static Foundation PlaceAhead(float distance)
        {
            Transform player = Player.Instance.transform;
            return Place(new Vector3(player.position.x, 0.7f, player.position.z) + player.forward * distance);
        }

        /// <summary>A foundation placed on the given floor of the building, or in a new building when there is none.</summary>
        public static Foundation Place(Vector3 position, Building building = null, int floor = 0)
        {
            Foundation f = Object.Instantiate(FoundationPrefab, position, Quaternion.identity);
            f.name = "Foundation";
            f.currentStyle = f.styleLibrary.styles[0];
            if (building)
            {
                building.AddToFloor(floor, f);
            }
            else
            {
                BuildingManager.MakeNewBuilding(f);
            }
            return f;
        }


        /// <summary>The host's construction previewer, as the island holds it.</summary>
        public static ConstructionPreviewer MakePreviewer()
        {
            ConstructionPreviewer previewer = null;
            Engine.Build(() => previewer = Scenes.Previewer());
            return previewer;
        }
    }
}
