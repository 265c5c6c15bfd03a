/*
 * Tests for the island's HUD and main camera: damage numbers placed over the player, level doors
 * that keep the same camera and HUD across scenes, screenshot mode, low-health screen effects, and
 * the wood count and its notices. Door builds a LoadLevel trigger through Engine.SceneBuilder
 * while a scene is built, and WalkThrough walks into it and steps until the target scene is
 * active. DropWood spawns a wood pickup at the player's feet and runs until it is collected. Each
 * test ends by asserting that no errors were logged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's HUD and main camera, driven as a player would from `play`'s island.</summary>
    public class HudTests : IslandTest
    {
        [Fact]
        public void AFallShowsItsDamageNumberOverThePlayerOnTheScreenSizedCanvas()
        {
            Play();
            // Lifting the player 12 units and running 2 s produces a fall that deals damage.
            PlayerInfo.motor.SetPositionAndRotation(Player.Instance.transform.position + Vector3.up * 12f, Quaternion.identity);
            Program.Run(2f);

            Assert.True(Player.Instance.health.HP < 100f);
            UI_DamageNumberDisplay number = UI_HitDamageDisplay.Instance.GetComponentInChildren<UI_DamageNumberDisplay>();
            // The number shows the HP lost since the start at 100, with a leading minus sign.
            Assert.Equal("-" + (100f - Player.Instance.health.HP), number.GetComponentInChildren<TextMeshProUGUI>().text);
            Vector3 seen = Camera.main.WorldToViewportPoint(Player.Instance.transform.position);
            // The number is anchored at the player's viewport point scaled to the screen and
            // shifted by half the screen, so the centre is (0, 0); on 1920×1080 a viewport point
            // of (0.75, 0.5) gives (480, 0).
            Assert.Equal(new Vector2(seen.x * Screen.width - Screen.width / 2f, seen.y * Screen.height - Screen.height / 2f), number.thisObjRec.anchoredPosition);
            Assert.Equal("", errors);
        }

        /// <summary>The planar way the point-and-click walk goes from the island's camera angle.</summary>
        private static readonly Vector3 Ahead = new Vector3(1f, 0f, 1f).normalized;

        /// <summary>A level's LoadLevel: a trigger three steps ahead of the spot, leading to the level, and the exit where it lets the player in.</summary>
        private static void Door(Vector3 spot, int level, Vector3 exit)
        {
            GameObject go = new GameObject("LoadLevel");
            // Ahead is (1, 0, 1) normalised, so the trigger sits about (2.12, 0, 2.12) from the
            // spot.
            go.transform.position = spot + Ahead * 3f;
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<BoxCollider>().size = new Vector3(2f, 4f, 2f);
            LoadLevel door = go.AddComponent<LoadLevel>();
            // loadLevel is the index of the level the door leads to, and the exit is the point
            // where the player arrives on coming back through it.
            door.loadLevel = level;
            door.exitPoint = new GameObject("Exit").transform;
            door.exitPoint.position = exit;
            // The door gets a fresh post-processing profile of its own.
            door.postProcessing = ScriptableObject.CreateInstance<PostProcessingProfile>();
        }

        /// <summary>Walks ahead into the level's door and runs until the level it leads to is in.</summary>
        private static void WalkThrough(string level)
        {
            Program.Walk(1.5f);
            // At most 600 steps of 1/30 s, 20 s of game time, are spent waiting for the scene; the
            // assertion below catches a walk that never arrives.
            for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != level; i++)
            {
                Engine.Step(1f / 30f);
            }
            Program.Run(1f);
            Assert.Equal(level, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ATripThroughTheLevelsDoorsComesBackAtTheIslandsExitWithTheSameCameraAndHud()
        {
            Vector3 islandExit = new Vector3(-20f, 0.1f, -20f), townExit = new Vector3(5f, 0.1f, 5f);
            SaveFileUIManager saves = Start();
            // SceneBuilder is replaced before playing, so each scene gets its door as it is built:
            // the island's door leads to level 4 and brings the player back at islandExit.
            Engine.SceneBuilder = s =>
            {
                Scenes.Build(s);
                if (s.name == "IslandScene")
                {
                    Door(new Vector3(12f, 0f, 30f), 4, islandExit);
                }
                else if (s.name == "TownScene")
                {
                    // The town's door sits 3 units ahead of townExit, so a player arriving there
                    // walks straight into it and goes back to level 3.
                    Door(townExit, 3, townExit);
                }
            };
            Assert.True(Program.Play(saves, "Alpha"));
            GameObject cam = Camera.main.gameObject;
            InventoryUI hud = InventoryUI.Instance;
            // The HUD sits two levels under the camera's transform.
            Assert.Same(cam.transform, hud.transform.parent.parent);

            WalkThrough("TownScene");
            // Arrival counts if it is within 1 unit of the exit point.
            Assert.InRange(Vector3.Distance(townExit, Player.Instance.transform.position), 0f, 1f);
            WalkThrough("IslandScene");
            Assert.InRange(Vector3.Distance(islandExit, Player.Instance.transform.position), 0f, 1f);
            Assert.Same(cam, Camera.main.gameObject);
            // After the round trip the camera is still the one registered under the "Main Camera
            // New" singleton name.
            Assert.Same(cam, NamedSingleton.namedSingletons["Main Camera New"].Item1);
            Assert.NotNull(cam.GetComponent<PostProcessingBehaviour>().profile);
            Assert.Same(hud, InventoryUI.Instance);
            // There is still exactly one HUD after the two scene loads.
            Assert.Single(Object.FindObjectsOfType<InventoryUI>());
            Assert.Equal("", errors);
        }

        [Fact]
        public void ScreenshotModeHidesTheHudShowsItsOwnUiAndFocusesTheCameraUntilLeft()
        {
            Play();
            Program.Run(1f);
            ScreenshotMode shots = ScreenshotMode.Instance;
            PostProcessingBehaviour camera = Camera.main.GetComponent<PostProcessingBehaviour>();
            // The camera's own profile is stored so its return can be checked after leaving
            // screenshot mode.
            PostProcessingProfile own = camera.profile;
            Assert.False(shots.screenshotUIGroup.activeInHierarchy);

            Program.Press("ScreenShot");
            Assert.Equal(States.Screenshot, PlayerInfo.playerState);
            Assert.False(InventoryUI.Instance.gameObject.activeInHierarchy);
            Assert.False(Hotbar.instance.gameObject.activeInHierarchy);
            Assert.True(shots.screenshotUIGroup.activeInHierarchy);
            // Screenshot mode swaps in its own profile and turns on depth of field, and a second
            // press restores both.
            Assert.Same(shots.postProccess, camera.profile);
            Assert.True(Camera.main.GetComponent<DepthOfFieldEffect>().enabled);
            Program.Run(1f);

            Program.Press("ScreenShot");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.True(InventoryUI.Instance.gameObject.activeInHierarchy);
            Assert.False(shots.screenshotUIGroup.activeInHierarchy);
            Assert.Same(own, camera.profile);
            Assert.False(Camera.main.GetComponent<DepthOfFieldEffect>().enabled);
            Program.Run(1f);
            Assert.Equal("", errors);
        }

        [Fact]
        public void AHardFallTurnsTheScreenRedAndDrainsTheCamerasColour()
        {
            Play();
            Program.Run(1f);
            // The profile is captured before the fall, so the later checks read changes made to
            // this same profile object.
            PostProcessingProfile seen = Camera.main.GetComponent<PostProcessingBehaviour>().profile;
            Image overlay = Hotbar.instance.healthFX.redOverlayImage;
            Assert.Equal(0f, overlay.color.a);
            Assert.Equal(1f, seen.colorGrading.settings.basic.saturation);

            PlayerInfo.motor.SetPositionAndRotation(Player.Instance.transform.position + Vector3.up * 12f, Quaternion.identity);
            Program.Run(3f);
            // The 12-unit fall with 3 s run must leave HP between 1 and 30 for the low-health
            // effects to show.
            Assert.InRange(Player.Instance.health.HP, 1f, 30f);
            Assert.True(overlay.color.a > 0.1f);
            Assert.True(seen.colorGrading.settings.basic.saturation < 0.8f);
            Assert.True(seen.chromaticAberration.settings.intensity > 0.2f);
            Assert.Equal("", errors);
        }

        /// <summary>Drops a pile of that much wood at the player's feet and runs until it is picked up (it settles for 0.6 s).</summary>
        private static void DropWood(int amount)
        {
            // The pickup's itemQuantity field is set to the amount before the pile is collected.
            Set(Object.Instantiate(Resources.Load<GameObject>("Pickups/WoodPickup"), Player.Instance.transform.position, Quaternion.identity).GetComponent<Item_Pickup>(), "itemQuantity", amount);
            Program.Run(0.8f);
        }

        [Fact]
        public void PickedUpWoodShowsItsCountAndNoticesUntilThePouchIsFull()
        {
            Play();
            Program.Run(1f);
            Player_ResourceManager pouch = Player_ResourceManager.Instance;
            // The wood slot is found by its resource's item name, not assumed to sit at a fixed
            // index.
            int wood = System.Array.FindIndex(pouch.resources, c => c.resource.itemName == ResourceTypes.Wood);
            NotificationController notice = InventoryUI.Instance.notifications[wood];
            // Notifications run in parallel with the pouch slots, one per resource at the same
            // index.
            Assert.Equal(pouch.resources.Length, InventoryUI.Instance.notifications.Length);
            Assert.Equal("0", pouch.resources[wood].text.text);
            Assert.False(notice.gameObject.activeSelf);

            DropWood(pouch.maxAmount);
            // The count is shown with the "n0" format: no decimals, with the current culture's
            // group separators.
            Assert.Equal(pouch.maxAmount.ToString("n0"), pouch.resources[wood].text.text);
            Assert.True(notice.gameObject.activeInHierarchy);
            // The notice text starts with a plus sign, the amount gained and a space.
            Assert.StartsWith("+" + pouch.maxAmount.ToString("n0") + " ", notice.textMain.text);
            Program.Run(2f);
            // After 2 s the notice has hidden itself again.
            Assert.False(notice.gameObject.activeSelf);

            DropWood(10);
            Assert.True(notice.gameObject.activeInHierarchy);
            // Wood picked up past a full pouch shows the notice again, now with its full-pouch
            // line enabled.
            Assert.True(notice.textFull.enabled);
            Assert.Equal("Full of Wood", notice.textFull.text);
            Assert.Equal("", errors);
        }
    }
}
