using KinematicCharacterController;
using UnityEngine;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class RoofFadeTests : EngineTest
    {
        [Fact]
        public void UnderARoofThePiecesAboveThePlayerFadeOutAndComeBackWithoutIt()
        {
            BuildWorld.Make(0);
            Foundation ground = BuildWorld.Place(Vector3.zero);
            Foundation upstairs = BuildWorld.Place(new Vector3(0, 2.5f, 0), ground.building, 1);
            GameObject ceiling = new GameObject("Ceiling") { layer = LayerMask.NameToLayer("Construct") };
            ceiling.AddComponent<BoxCollider>().size = new Vector3(3, 0.2f, 3);
            ceiling.transform.position = new Vector3(0, 2.4f, 0);
            Player player = BuildWorld.Player;
            player.transform.position = new Vector3(0, 0.5f, 0);
            player.motor.GroundingStatus = player.motor.LastGroundingStatus = new CharacterGroundingReport { IsStableOnGround = true, GroundCollider = ground.meshObject.GetComponent<Collider>() };
            PlayerInfo.currentBuilding = ground.building;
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
            Assert.Equal((0f, 1f), (ground.occluder.alpha, upstairs.occluder.alpha));
            ceiling.transform.position = new Vector3(10, 2.4f, 0);
            Frames();
            Assert.Equal((0f, 0f, 0f), (ground.occluder.alpha, upstairs.occluder.alpha, ground.building.floorManagers[1].targetFade));
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }
    }
}
