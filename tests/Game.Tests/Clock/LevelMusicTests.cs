/*
 * Checks that a level's day and night track lists reach the scene's music player and that its
 * ambient zone switches between a day clip and a night clip. The world is built at hour 17 inside
 * the ClockWorld.Load callback. The callback adds a TrackManager whose music player has two empty
 * sources, and a level object whose own TrackPlayer holds the day clip in its first source and the
 * night clip in its second. After one second of play the test checks the day state. It then moves
 * the clock to just before 23 and runs one and a half seconds more to check the night state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.ClockJobs
{
    /// <summary>J43: the level's music lists and its default ambience by day and night.</summary>
    public class LevelMusicTests : ClockTest
    {
        [Fact]
        public void LevelHandsItsTracksToTheMusicAndFadesDayOrNightAmbience()
        {
            AudioClip day = new AudioClip(), night = new AudioClip();
            // These are assigned inside the load callback so that the assertions below can reach
            // the components it creates.
            LevelSettings level = null;
            AmbientZone zone = null;
            TOD_Sky sky = ClockWorld.Load(17f, more: s =>
            {
                TrackManager tracks = New<TrackManager>("TrackManager");
                tracks.music = Player(tracks.gameObject, null, null);
                GameObject levelObject = new GameObject("Level Settings");
                Player(levelObject, day, night);
                zone = levelObject.AddComponent<AmbientZone>();
                zone.volume = 0.8f;
                zone.nightVolume = 0.4f;
                zone.ambfadeTime = 0.5f;
                level = levelObject.AddComponent<LevelSettings>();
                level.dayTracks = new List<TrackTOD> { new TrackTOD { name = "Tide", track = day, night = night }, new TrackTOD { name = "Gulls", track = day } };
                level.nightTracks = new List<TrackTOD> { new TrackTOD { name = "Owls", track = night } };
            });
            TrackPlayer ambience = zone.GetComponent<TrackPlayer>();

            Engine.Run(1f, 0.1f);
            Assert.Equal(new[] { "Gulls", "Tide" }, TrackManager.MusicPlayer.daytracks.Select(t => t.name).OrderBy(n => n));
            // Assert.Same checks for the very daytracks instance, not merely equal contents, as
            // the list the player picks at hour 17.
            Assert.Same(TrackManager.MusicPlayer.daytracks, TrackManager.MusicPlayer.DetermineTrackToUse());
            Assert.Same(day, level.dayTracks.Find(t => t.name == "Tide").GetClip());
            // One second of play, which is longer than the 0.5 set in ambfadeTime, is expected to
            // leave the zone's day volume of 0.8 on the first source and silence on the second.
            Assert.Equal((0.8f, 0f), (ambience.controllers[0].source.volume, ambience.controllers[1].source.volume));

            sky.Cycle.Hour = 22.99f;
            Engine.Run(1.5f, 0.1f);
            // Tide has a night clip, so once the hour is night its GetClip is expected to return
            // that clip instead of the day one.
            Assert.Same(night, level.dayTracks.Find(t => t.name == "Tide").GetClip());
            Assert.Equal("Owls", TrackManager.MusicPlayer.DetermineTrackToUse()[0].name);
            Assert.Equal((0f, 0.4f), (ambience.controllers[0].source.volume, ambience.controllers[1].source.volume));
        }

        /// <summary>
        /// Adds both sources to the same object in order, so controllers[0] plays the first clip
        /// given and controllers[1] plays the second.
        /// </summary>
        private static TrackPlayer Player(GameObject go, AudioClip first, AudioClip second)
        {
            TrackPlayer player = go.AddComponent<TrackPlayer>();
            player.controllers = new[] { Source(go, first), Source(go, second) };
            return player;
        }

        private static AudioSourceController Source(GameObject go, AudioClip clip)
        {
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            return new AudioSourceController(source);
        }
    }
}
