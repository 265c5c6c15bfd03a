/*
 * Tests how buildings fade their floors and pieces. The Roofed helper builds a two-floor building
 * with a loose ceiling collider and fakes the player's grounding on one floor. Player state
 * updates then set the floor level, the roof flag and each floor manager's target fade. Other
 * tests drive per-piece occluder alpha through repeated fade calls: from the player's floor, from
 * a global fade level set on the fade toggle, and on a rooftop farm whose fence mesh has no
 * occluder. The last test checks a hover flash through the tinge value kept in a renderer's
 * property block.
 */
using KinematicCharacterController;
using UnityEngine;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildFadeTests : EngineTest
    {
        /// <summary>A building of two floors with a ceiling at the height, and the player standing on the given floor inside it.</summary>
        private static (Foundation, Foundation, GameObject, Player) Roofed(float ceilingHeight, int floor)
        {
            BuildWorld.Make(0);
            Foundation ground = BuildWorld.Place(Vector3.zero);
            // The upstairs foundation joins the ground foundation's building on floor 1, 2.5 units
            // up.
            Foundation upstairs = BuildWorld.Place(new Vector3(0, 2.5f, 0), ground.building, 1);
            // The ceiling is a bare collider on the Construct layer, not a placed piece. Moving it
            // is enough to take the roof away.
            GameObject ceiling = new GameObject("Ceiling") { layer = LayerMask.NameToLayer("Construct") };
            ceiling.AddComponent<BoxCollider>().size = new Vector3(3, 0.2f, 3);
            ceiling.transform.position = new Vector3(0, ceilingHeight, 0);
            Foundation under = floor == 0 ? ground : upstairs;
            Player player = BuildWorld.Player;
            // The player stands at 0.5 on the ground floor, or at 2.6, just above the upstairs
            // foundation at 2.5.
            player.transform.position = new Vector3(0, floor == 0 ? 0.5f : 2.6f, 0);
            // Make disables the character motor, so both the current and last grounding reports
            // are set by hand to stand on the chosen floor's mesh collider.
            player.motor.GroundingStatus = player.motor.LastGroundingStatus = new CharacterGroundingReport { IsStableOnGround = true, GroundCollider = under.meshObject.GetComponent<Collider>() };
            PlayerInfo.currentBuilding = ground.building;
            return (ground, upstairs, ceiling, player);
        }

        [Fact]
        public void UnderARoofTheFloorsAboveThePlayerFadeOut()
        {
            (Foundation ground, Foundation upstairs, GameObject ceiling, Player player) = Roofed(5f, 1);
            Building building = ground.building;
            Engine.Step(0.05f);

            // A single grounding update is enough to set the floor level, the roof flag and the
            // target fades.
            player.currentState.PostGroundingUpdate(0.02f);

            Assert.Equal(1, Building.playerFloorLevel);
            Assert.True(Building.playerUnderRoof);
            // With the player on floor level 1, manager 1 stays unfaded and manager 2, above the
            // player, gets a positive target.
            Assert.Equal(0f, building.floorManagers[1].targetFade);
            Assert.True(building.floorManagers[2].targetFade > 0f);

            // Moving the ceiling 10 units sideways leaves nothing overhead, so the next update
            // clears the roof flag and manager 2's target.
            ceiling.transform.position = new Vector3(10, 5, 0);
            player.currentState.PostGroundingUpdate(0.02f);
            Assert.False(Building.playerUnderRoof);
            Assert.Equal(0f, building.floorManagers[2].targetFade);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void UnderARoofThePiecesAboveThePlayerFadeOutAndComeBackWithoutIt()
        {
            (Foundation ground, Foundation upstairs, GameObject ceiling, Player player) = Roofed(2.4f, 0);
            // Each round runs the grounding update, the occlusion and fade events, then a 0.05 s
            // step. Twelve rounds make 0.6 s.
            void Frames()
            {
                for (int i = 0; i < 12; i++)
                {
                    player.currentState.PostGroundingUpdate(0.02f);
                    EventHandler.OnOcclude(90f);
                    EventHandler.OnFade();
                    Engine.Step(0.05f);
                }
            }

            Frames();
            // Alpha 1 is fully faded: the ceiling at 2.4 puts a roof over the ground-floor player,
            // so the upstairs piece fades while the ground piece stays at 0.
            Assert.Equal((0f, 1f), (ground.occluder.alpha, upstairs.occluder.alpha));
            ceiling.transform.position = new Vector3(10, 2.4f, 0);
            Frames();
            // Without the roof, the upstairs piece settles at the obstructed value, not 0, and
            // floor 1's target fade is 0.
            Assert.Equal((0f, Construct.obstructedValue, 0f), (ground.occluder.alpha, upstairs.occluder.alpha, ground.building.floorManagers[1].targetFade));
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AGlobalFadeLevelHidesThePiecesAboveItAndTakesThemOffTheBuildLayer()
        {
            BuildWorld.Make(0);
            Foundation ground = BuildWorld.Place(Vector3.zero);
            Foundation top = BuildWorld.Place(new Vector3(0, 5, 0), ground.building, 2);
            BuildingFadeToggle toggle = null;
            Engine.Build(() =>
            {
                // Each toggle floor slot gets an Image and a Toggle_Elements, so the slot array is
                // fully filled before the toggle's first step.
                toggle = new GameObject("FadeToggle").AddComponent<BuildingFadeToggle>();
                for (int i = 0; i < toggle.toggleFloors.Length; i++)
                {
                    GameObject floorToggle = new GameObject("Floor " + i);
                    floorToggle.AddComponent<UnityEngine.UI.Image>();
                    toggle.toggleFloors[i] = floorToggle.AddComponent<Toggle_Elements>();
                }
            });
            Engine.Step(0.05f);

            // Level 1 sits between the ground foundation on floor 0 and the top foundation on
            // floor 2.
            toggle.SetGlobalFade(1);
            for (int i = 0; i < 12; i++)
            {
                EventHandler.OnFade();
                Engine.Step(0.05f);
            }

            // The faded top piece moves to ConstructIgnore, while the ground piece keeps alpha 0
            // and the Construct layer.
            Assert.Equal(1f, top.occluder.alpha);
            Assert.Equal(LayerMask.NameToLayer("ConstructIgnore"), top.gameObject.layer);
            Assert.Equal(0f, ground.occluder.alpha);
            Assert.Equal(LayerMask.NameToLayer("Construct"), ground.gameObject.layer);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void ARooftopFarmWhoseMeshHasNoOccluderKeepsItsLayerAndTurnsItsInteractionOffWhenItsRootFades()
        {
            BuildWorld.Make(0);
            PlaceableMesh fenceMesh = ((Fence)BuildingManager.constructLibrary["Fence"]).styleLibrary.styles[0].skins[0].prefab;
            RooftopFarm farm = null;
            Occluder roof = null;
            Engine.Build(() =>
            {
                farm = Object.Instantiate((RooftopFarm)BuildingManager.constructLibrary["RooftopFarm"]);
                // The occluder is added by hand to the farm root, with no occlusion colliders and
                // an empty exclusion list. The fence mesh below it carries no occluder.
                roof = farm.gameObject.AddComponent<Occluder>();
                roof.occlusionColliders = new Collider[0];
                roof.halfFadeExclusions = new System.Collections.Generic.List<MeshRenderer>();
                Object.Instantiate(fenceMesh, farm.transform);
            });
            Collider handle = Assert.Single(farm.iObj.interactionColliders);
            Assert.True(handle.enabled);

            roof.AddFadeSource(FadeSource.AboveOff);
            for (int i = 0; i < 12; i++)
            {
                roof.Fade();
                Engine.Step(0.05f);
            }

            // After twelve fades the root is fully faded but keeps the Construct layer; its single
            // interaction collider is switched off instead.
            Assert.Equal((1f, LayerMask.NameToLayer("Construct")), (roof.alpha, farm.gameObject.layer));
            Assert.False(handle.enabled);
        }

        [Fact]
        public void HoveringAnObjectWithAFlashProfilePlaysTheHitFlashAndFadesBack()
        {
            BuildWorld.Make(0);
            CheddarHighlightEffect flash = new CheddarHighlightEffect();
            EngineTest.Set(flash, "highlightType", CheddarHighlightType.Flash);
            EngineTest.Set(flash, "highlightColor", Color.red);
            EngineTest.Set(flash, "fadeSpeed", 0.5f);
            CheddarHighlightProfile profile = ScriptableObject.CreateInstance<CheddarHighlightProfile>();
            profile.HighlightEffects.Add(flash);
            Material mat = new Material(Shader.Find("Standard"));
            mat.SetFloat("_TingeValue", 0);
            mat.SetColor("_TingeColor", Color.clear);
            GameObject rock = new GameObject("Rock");
            MeshRenderer rend = rock.AddComponent<MeshRenderer>();
            rend.sharedMaterial = mat;
            CheddarHighlight highlight = rock.AddComponent<CheddarHighlight>();
            highlight.renderersToTinge.Add(rend);
            EngineTest.Set(highlight, "highlightProfiles", new System.Collections.Generic.List<CheddarHighlightProfile> { profile });
            InteractableObject iObj = rock.AddComponent<InteractableObject>();
            iObj.enabled = false;
            iObj.cheddarHighlight = highlight;
            Engine.Step(0.05f);

            // Highlight writes the tinge into the renderer's property block for material slot 0.
            // GetPropertyBlock clears the block before refilling it, so each read shows only the
            // last stored values.
            iObj.Highlight(true);
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            rend.GetPropertyBlock(block, 0);
            // The tinge is 0.5 right after the hover, 1 after 0.6 s, and back to 0 after 1.6 s
            // more.
            Assert.Equal(0.5f, block.GetFloat("_TingeValue"));
            Engine.Run(0.6f, 0.05f);
            rend.GetPropertyBlock(block, 0);
            Assert.Equal(1f, block.GetFloat("_TingeValue"));
            Engine.Run(1.6f, 0.05f);
            rend.GetPropertyBlock(block, 0);
            Assert.Equal(0f, block.GetFloat("_TingeValue"));
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }
    }
}
