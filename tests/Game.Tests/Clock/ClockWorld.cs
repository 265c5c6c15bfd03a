using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

namespace Game.Tests.ClockJobs
{
    /// <summary>Builds a gameplay scene as the island scene holds it: the sky dome with its clock, and the GameManager.</summary>
    internal static class ClockWorld
    {
        /// <summary>Loads IslandScene holding a tagged sky dome at the given date and hour, a GameManager and extra objects.</summary>
        public static TOD_Sky Load(float hour, int day = 10, Action<TOD_Sky> more = null)
        {
            TOD_Sky sky = null;
            Engine.SceneBuilder = scene =>
            {
                GameObject dome = new GameObject("Sky Dome");
                dome.tag = "SkyDome";
                sky = dome.AddComponent<TOD_Sky>();
                sky.Cycle.Year = 1;
                sky.Cycle.Month = 4;
                sky.Cycle.Day = day;
                sky.Cycle.Hour = hour;
                dome.AddComponent<TOD_Time>().DayLengthInMinutes = 30f;
                TOD_Components parts = dome.AddComponent<TOD_Components>();
                parts.Light = new GameObject("Light");
                parts.Light.AddComponent<NGSS_Directional>();
                new GameObject("GameManager").AddComponent<GameManager>();
                more?.Invoke(sky);
            };
            SceneManager.LoadScene("IslandScene");
            Engine.Step(0f);
            return sky;
        }

        /// <summary>The shared main camera with its post-processing profile, registered by name as the scene holds it.</summary>
        public static PostProcessingProfile MainCamera()
        {
            NamedSingleton.namedSingletons.Clear();
            GameObject cam = new GameObject("Main Camera New");
            PostProcessingProfile profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            cam.AddComponent<PostProcessingBehaviour>().profile = profile;
            cam.AddComponent<NamedSingleton>();
            return profile;
        }
    }
}
