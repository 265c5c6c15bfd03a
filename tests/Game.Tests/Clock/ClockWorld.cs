using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

using static Game.Tests.ClockJobs.ClockTest;

namespace Game.Tests.ClockJobs
{
    /// <summary>Builds a gameplay scene as the island scene holds it: the sky dome with its clock, the GameManager and the pause menu.</summary>
    internal static class ClockWorld
    {
        public static TOD_Sky Load(float hour, int day = 10, Action<TOD_Sky> more = null)
        {
            TOD_Sky sky = null;
            // The time the previous scene was left at, which the GameManager carries into the new one.
            TimeData.timeBeforeLevelLoad = new TimeData(0, 3, day - 1, hour);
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
                New<GameManager>("GameManager");
                Scenes.Pause();
                more?.Invoke(sky);
            };
            SceneManager.LoadScene("IslandScene");
            Engine.Step(0f);
            return sky;
        }

        public static PostProcessingProfile MainCamera()
        {
            NamedSingleton.namedSingletons.Clear();
            new GameObject("Main Camera");
            return Scenes.MainCameraNew().parent.GetComponent<PostProcessingBehaviour>().profile;
        }
    }
}
