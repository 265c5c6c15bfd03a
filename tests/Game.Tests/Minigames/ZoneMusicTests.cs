using Game.Tests.EnemiesJobs;
using GarneZo.Audio;
using UnityEngine;
using Xunit;
using TrackList = System.Collections.Generic.List<GarneZo.Audio.TrackSettings>;
using static Game.Tests.MinigamesJobs.AudioTests;

namespace Game.Tests.MinigamesJobs
{
    public class ZoneMusicTests : MinigameTest
    {
        public ZoneMusicTests()
        {
            // Carry-over settings are static, so they are cleared for each test.
            CarryOverTrackPlayer.carryOverSettings = null;
            Engine.Build(() => new GameObject("EnemyManager").AddComponent<EnemyManager>());
            // One music player is shared by all zones, so the song carries over between them.
            AmbienceZone.carryOverMusicPlayer = Sources("Carried music");
        }

        [Fact]
        public void CombatPlaysTheZonesBattleTrackOverTheSongAndTheSongComesBackAfter()
        {
            // The song is 200 s long, so it cannot end during the test.
            AmbienceZone meadow = Zone("Meadow", true, Clip("Birds"), null, new TrackList { new TrackSettings { track = Clip("Song", 200f), fadeType = FadeType.FadeInTo } });
            meadow.combat = Sources("Meadow combat");
            meadow.battleTrack = new TrackSettings { track = Clip("Battle"), volume = 0.8f, fadeTime = 1, fadeType = FadeType.FadeInTo };
            Enemy_Navmesh[] fighters = { EnemyRig.Enemy(Vector3.zero), EnemyRig.Enemy(Vector3.zero), EnemyRig.Enemy(Vector3.zero) };
            Engine.Run(1.5f);
            Assert.Equal("Song:1", Now(AmbienceZone.carryOverMusicPlayer.PrimarySource));

            foreach (Enemy_Navmesh fighter in fighters)
            {
                fighter.EnterCombat();
            }
            Engine.Run(1.5f);
            // Within 1.5 s the battle track reaches its volume of 0.8 while the song fades to
            // silence.
            Assert.Equal("Battle:0.8 -:0", Now(meadow.combat.PrimarySource) + " " + Now(AmbienceZone.carryOverMusicPlayer.PrimarySource));

            foreach (Enemy_Navmesh fighter in fighters)
            {
                fighter.Kill();
            }
            // After every fighter dies, the battle track fades out and the song returns to full
            // volume.
            Engine.Run(5.5f);
            Assert.Equal("Battle:0 Song:1", Now(meadow.combat.PrimarySource) + " " + Now(AmbienceZone.carryOverMusicPlayer.PrimarySource));
            Assert.Equal("", Errors);
        }

        [Fact]
        public void ASongWaitPendingInTheOldZoneDoesNotPlayOverTheNewZone()
        {
            // The 1 s song ends, and the 2 s wait for the next one is still pending when the cave
            // takes over.
            AmbienceZone meadow = Zone("Meadow", true, Clip("Birds"), null, new TrackList { new TrackSettings { track = Clip("Song", 1f), fadeType = FadeType.FadeInTo } });
            meadow.timeBetweenTracks = 2;
            AmbienceZone cave = Zone("Cave", false, Clip("Drips"), null, new TrackList { new TrackSettings { track = Clip("Echo", 200f), fadeType = FadeType.FadeInTo } });
            Engine.Run(2.5f);
            cave.PlayTracks();
            cave.TrackActiveZones(1);
            Engine.Run(2f);
            // The cave's track plays at full volume, with nothing from the meadow's pending wait
            // over it.
            Assert.Equal("Echo:1", Now(AmbienceZone.carryOverMusicPlayer.PrimarySource));
            Assert.Equal("", Errors);
        }

        [Fact]
        public void LeavingAndReenteringAZoneDuringItsFadeStillFadesItIn()
        {
            AmbienceZone meadow = Zone("Meadow", true, Clip("Birds"), Clip("Crickets"), new TrackList());
            AmbienceZone cave = Zone("Cave", false, Clip("Drips"), null, new TrackList());
            Engine.Run(1.5f);

            // The cave is left 0.3 s into its fade and re-entered 0.3 s later; it must still
            // finish fading in.
            cave.PlayTracks();
            cave.TrackActiveZones(1);
            Engine.Run(0.3f);
            cave.TrackActiveZones(-1);
            Engine.Run(0.3f);
            cave.PlayTracks();
            cave.TrackActiveZones(1);
            Engine.Run(2.5f);
            // The drips reach 0.6 and the meadow's second ambience clip is silent.
            Assert.Equal("Drips:0.6 Crickets:0", Now(cave.ambience.PrimarySource) + " " + Now(meadow.ambience.PrimarySource));
            Assert.Equal("", Errors);
        }
    }
}
