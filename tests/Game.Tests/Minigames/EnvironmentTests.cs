/*
 * Checks three environment behaviours by building small scenes in code and advancing time. The
 * first is ambience trigger zones tracking which zone a listener object is in. The second is cave
 * zones and a light manager fading a directional light, and the third is a footstep reader picking
 * the heaviest terrain paint layer under the player. Zones come from one helper that gives each a
 * trigger box. The listener is a small sphere tagged "PlayerAudio" that starts far off at z 100,
 * outside every zone.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>Island ambience zones, cave light and footstep surfaces (J16-J18).</summary>
    public class EnvironmentTests : MinigameTest
    {
        /// <summary>
        /// Adds the trigger box before the zone component, so the collider already exists when T is
        /// added. The box is one unit wide unless the object is scaled.
        /// </summary>
        private static T Zone<T>(string name, Vector3 at) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.position = at;
            go.AddComponent<BoxCollider>().isTrigger = true;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The 0.1 radius keeps the listener from touching a zone it is only near.
        /// </summary>
        private static GameObject Listener()
        {
            GameObject ears = new GameObject("Player Audio") { tag = "PlayerAudio" };
            ears.AddComponent<SphereCollider>().radius = 0.1f;
            ears.transform.position = new Vector3(0, 0, 100);
            return ears;
        }

        [Fact]
        public void IslandZonesTrackTheZoneTheListenerIsIn()
        {
            // curZones and curZone are static, so they are reset here to keep state from earlier
            // tests out.
            IslandAmbienceZone.curZones.Clear();
            IslandAmbienceZone.curZone = null;
            IslandAmbienceZone beach = Zone<IslandAmbienceZone>("Beach", Vector3.zero);
            beach.thisZone = IslandAmbienceZone.IslandAmbience.Beach;
            // Scaled to 10 by 10, the beach box spans x -5 to 5, so the forest box at x 4 (3.5 to
            // 4.5) lies inside it. At x 4 the listener is in both, and the test expects the
            // forest, entered last, to be current.
            beach.transform.localScale = new Vector3(10, 1, 10);
            IslandAmbienceZone forest = Zone<IslandAmbienceZone>("Forest", new Vector3(4, 0, 0));
            forest.thisZone = IslandAmbienceZone.IslandAmbience.Forest;
            GameObject ears = Listener();
            Engine.Run(0.1f);

            ears.transform.position = new Vector3(-2, 0, 0);
            Engine.Run(0.1f);
            Assert.Same(beach, IslandAmbienceZone.curZone);
            ears.transform.position = new Vector3(4, 0, 0);
            Engine.Run(0.1f);
            Assert.Same(forest, IslandAmbienceZone.curZone);
            // Leaving both zones must empty the list and clear the current zone.
            ears.transform.position = new Vector3(0, 0, 100);
            Engine.Run(0.1f);
            Assert.Empty(IslandAmbienceZone.curZones);
            Assert.Null(IslandAmbienceZone.curZone);
        }

        [Fact]
        public void CorruptCaveZonesDimTheSunAndOthersBringItBack()
        {
            Light sun = new GameObject("Sun").AddComponent<Light>();
            sun.intensity = 0.6f;
            CaveAmbienceZone corrupt = null, mouth = null;
            Engine.Build(() =>
            {
                corrupt = Zone<CaveAmbienceZone>("Corrupt", Vector3.zero);
                corrupt.thisZone = CaveAmbience.Corrupt;
                corrupt.mainDirectionalLight = sun;
                mouth = Zone<CaveAmbienceZone>("Mouth", new Vector3(5, 0, 0));
                mouth.mainDirectionalLight = sun;
            });
            GameObject ears = Listener();
            ears.transform.position = Vector3.zero;
            // The checks imply a steady fade: 0.6 drops to 0.3 after 5 s in the corrupt zone and
            // reaches 0 by 11 s.
            Engine.Run(5f, 0.1f);
            Assert.Equal(0.3f, sun.intensity, 1);
            Engine.Run(6f, 0.1f);
            Assert.Equal(0f, sun.intensity);

            // Moving into the other zone at x 5 must restore the sun to its starting 0.6 within 10
            // s.
            ears.transform.position = new Vector3(5, 0, 0);
            Engine.Run(10f, 0.1f);
            Assert.Equal(0.6f, sun.intensity, 3);

            CaveLightManager manager = null;
            Light lamp = new GameObject("Cave sun").AddComponent<Light>();
            lamp.intensity = 0.6f;
            Engine.Build(() =>
            {
                manager = new GameObject("Cave light").AddComponent<CaveLightManager>();
                manager.mainDirectionalLight = lamp;
                manager.fadeSpeed = 2f;
                manager.lightBright = 1.2f;
            });
            // Each named setting gets 3 s at fadeSpeed 2. Dark goes below 0.01, default returns to
            // about the starting 0.6, and bright reaches lightBright, 1.2.
            manager.UpdateLighting("LightDark");
            Engine.Run(3f, 0.1f);
            Assert.True(lamp.intensity < 0.01f);
            manager.UpdateLighting("LightDefault");
            Engine.Run(3f, 0.1f);
            Assert.True(lamp.intensity > 0.59f);
            manager.UpdateLighting("LightBright");
            Engine.Run(3f, 0.1f);
            Assert.Equal(1.2f, lamp.intensity, 2);
        }

        [Fact]
        public void FootstepsReadTheDominantTerrainLayerUnderThePlayer()
        {
            Engine.Build(() =>
            {
                GameObject ground = new GameObject("Island terrain") { tag = "Terrain" };
                Terrain terrain = ground.AddComponent<Terrain>();
                terrain.terrainData.size = new Vector3(100, 10, 100);
                // SetAlphamaps takes [y, x, layer], so this is one row of two cells over three
                // layers. The first cell is all layer 1; the second is 0.2 layer 0 and 0.8 layer
                // 2, which makes layer 2 dominant there.
                float[,,] splat = new float[1, 2, 3];
                splat[0, 0, 1] = 1f;
                splat[0, 1, 0] = 0.2f;
                splat[0, 1, 2] = 0.8f;
                terrain.terrainData.SetAlphamaps(0, 0, splat);
                ground.AddComponent<TerrainCollider>();
                ground.AddComponent<ActiveTerrainChanger>();
            });
            GetTerrainTexture feet = new GameObject("Player").AddComponent<GetTerrainTexture>();
            // ~0 sets every bit, so the ray mask includes all layers.
            feet.terrainRayLayer = ~0;
            feet.transform.position = new Vector3(10, 0, 10);
            Engine.Run(0.3f);
            Assert.Equal(1, feet.surfaceIndex);
            // On a 100-metre terrain with two alphamap cells, x 10 falls in the first cell and x
            // 60 in the second.
            feet.transform.position = new Vector3(60, 0, 10);
            Engine.Run(0.3f);
            Assert.Equal(2, feet.surfaceIndex);
        }
    }
}
