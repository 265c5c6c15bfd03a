/*
 * Exercises the audio components by building small scenes in the test engine and then advancing
 * simulated time with Engine.Run. Sources builds a two-source TrackPlayer, Tracks puts a
 * TrackManager around a music player and an ambience player, and Trigger fires a TrackTrigger.
 * Each test then reads every source as a "clip:volume" string through Now and compares it. The
 * zone and legacy-zone tests clear static zone state first, because that state carries over from
 * one test to the next.
 */
using System.Collections.Generic;
using GarneZo.Audio;
using TMPro;
using UnityEngine;
using Xunit;
using TrackList = System.Collections.Generic.List<GarneZo.Audio.TrackSettings>;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>Level music, jingle playlist and ambience zones (J12-J15).</summary>
    public class AudioTests : MinigameTest
    {
        /// <summary>
        /// Only the name and the length are set. The length in seconds decides when a song ends, so
        /// a 30-second Battle clip is followed by the next song once 30 seconds have run.
        /// </summary>
        internal static AudioClip Clip(string name, float length = 60f) => new AudioClip { name = name, length = length };

        /// <summary>"clip:volume" of a source ("-" once it has stopped).</summary>
        internal static string Now(AudioSourceController s) => (s.source.isPlaying ? s.track?.name : "-") + ":" + s.volume.ToString("0.##");

        /// <summary>A two-source player as the editor's Reset sets it up, optionally with a day and a night clip.</summary>
        internal static TrackPlayer Sources(string name, AudioClip day = null, AudioClip night = null)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<AudioSource>();
            go.AddComponent<AudioSource>();
            // Both AudioSources exist before the TrackPlayer is added and reset, so its primary
            // and secondary controllers can be set up over them.
            TrackPlayer p = go.AddComponent<TrackPlayer>();
            p.Reset();
            // The clips are only assigned here, not played; the legacy-zone test uses them as each
            // player's day and night clips.
            p.PrimarySource.track = day;
            p.SecondarySource.track = night;
            return p;
        }

        /// <summary>
        /// Builds the location title UI, whose text the zone test later reads through
        /// LocationTitleController.Instance.
        /// </summary>
        private static void Titles() => Engine.Build(() => Scenes.LocationTitle(null));

        /// <summary>The track manager around the given music player; returns its ambience player.</summary>
        private static TrackPlayer Tracks(TrackPlayer music, params TrackTOD[] day)
        {
            // The ambience player is made outside the build step; only the manager itself is
            // created inside Engine.Build.
            TrackPlayer ambience = Sources("Ambience");
            Engine.Build(() =>
            {
                TrackManager manager = new GameObject("Tracks").AddComponent<TrackManager>();
                // The manager gets the music player and the ambience player in this order.
                With(manager, "trackPlayers", new[] { music, ambience });
                // Only day tracks are given and the night list is empty, so the next song comes
                // from these entries, each with its own volume.
                manager.musicPlayer = new global::MusicPlayer { daytracks = new List<TrackTOD>(day), nightTracks = new List<TrackTOD>() };
            });
            return ambience;
        }

        private static void Trigger(string track, FadeType fade, float time = 2f, TrackType type = TrackType.Music)
        {
            // The trigger is named after its track, always asks for volume 0.8 and fires at once;
            // the fade lasts 2 s unless a time is given.
            TrackTrigger t = new GameObject(track).AddComponent<TrackTrigger>();
            t.musicTrackSettings = new TrackFadeSettings { trackName = track, track = type, fade = fade, fadeTime = time, volume = 0.8f };
            t.TriggerAudio();
        }

        [Fact]
        public void TriggersFadeCrossfadeOverlayStopResumeAndTheNextSongFollows()
        {
            Titles();
            new GameObject("Enemies").AddComponent<EnemyManager>().encounterState = EncounterState.Passive;
            // Level settings sit on a separate player: 5 s between tracks and a 1 s fade.
            LevelSettings level = Sources("Level").gameObject.AddComponent<LevelSettings>();
            level.timeBetweenTracks = 5f;
            level.fadetime = 1f;
            TrackPlayer music = Sources("Music");
            Tracks(music, new TrackTOD { name = "Theme", track = Clip("Theme", 30f) }, new TrackTOD { name = "Battle", track = Clip("Battle", 30f), volume = 0.5f });

            Trigger("Theme", FadeType.FadeOutTo);
            // After 1.1 s Theme already plays at the trigger's 0.8.
            Engine.Run(1.1f);
            Assert.Equal("Theme:0.8", Now(music.PrimarySource));
            Trigger("Battle", FadeType.Cross);
            // A 2 s crossfade is half done after 1 s: Theme has gone from 0.8 to 0.4 and Battle
            // has come up from 0 to 0.4.
            Engine.Run(1f);
            Assert.Equal("Theme:0.4 Battle:0.4", Now(music.PrimarySource) + " " + Now(music.SecondarySource));
            Engine.Run(1.1f);
            // Once the crossfade ends, the controllers swap roles: the primary now holds Battle at
            // 0.8, and the secondary still plays Theme at volume 0.
            Assert.Equal("Battle:0.8 Theme:0", Now(music.PrimarySource) + " " + Now(music.SecondarySource));

            // A 1-second Jingle plays over the music. After 0.6 s Battle sits at the 0.25 given
            // here while Jingle plays at 1 on the secondary; after a further 1.5 s Battle is back
            // at 0.8.
            TrackManager.OverlaySound(TrackType.Music, Clip("Jingle", 1f), 1f, 0.25f);
            Engine.Run(0.6f);
            Assert.Equal("Battle:0.25 Jingle:1", Now(music.PrimarySource) + " " + Now(music.SecondarySource));
            Engine.Run(1.5f);
            Assert.Equal("Battle:0.8", Now(music.PrimarySource));

            Trigger("Stop", FadeType.Stop, 1f);
            Engine.Run(1.1f);
            // Stop fades Battle to 0 but leaves it playing ("Battle:0", not "-"), so Resume can
            // bring it back to 0.8.
            Assert.Equal("Battle:0", Now(music.PrimarySource));
            Trigger("Resume", FadeType.Resume, 1f);
            Engine.Run(1.1f);
            Assert.Equal("Battle:0.8", Now(music.PrimarySource));
            // Running past the 30-second clip brings in the next song at its TrackTOD volume of
            // 0.5, not at the trigger's 0.8.
            Engine.Run(30f, 0.1f);
            Assert.Equal("Battle:0.5", Now(music.PrimarySource));
        }

        [Fact]
        public void StoppingBothTracksFadesOutTheAmbienceTooAndResumingBringsBothBack()
        {
            Titles();
            TrackPlayer music = Sources("Music");
            TrackPlayer ambience = Tracks(music, new TrackTOD { name = "Theme", track = Clip("Theme", 30f) });
            Trigger("Theme", FadeType.FadeOutTo);
            // Surf fades in on the ambience player over 2 s to 0.6, alongside the music.
            TrackManager.FadeTo(TrackType.Ambience, Clip("Surf"), 2f, 0.6f);
            Engine.Run(2.1f);
            Assert.Equal("Theme:0.8 Surf:0.6", Now(music.PrimarySource) + " " + Now(ambience.PrimarySource));

            // TrackType.Both stops music and ambience together; each stays playing at volume 0.
            Trigger("Stop", FadeType.Stop, 1f, TrackType.Both);
            Engine.Run(1.1f);
            Assert.Equal("Theme:0 Surf:0", Now(music.PrimarySource) + " " + Now(ambience.PrimarySource));
            Trigger("Resume", FadeType.Resume, 1f, TrackType.Both);
            // Resume brings each source back to its own level: 0.8 for the music and 0.6 for the
            // ambience.
            Engine.Run(1.1f);
            Assert.Equal("Theme:0.8 Surf:0.6", Now(music.PrimarySource) + " " + Now(ambience.PrimarySource));
        }

        [Fact]
        public void TheLevelPlaylistWaitsForTheJinglePlaysInTurnAndTakesAJukeboxSong()
        {
            // The level jingle is a 4-second Fanfare sound added to a new sound bank; its ID is
            // handed to the player below.
            Stem.Sound fanfare = ScriptableObject.CreateInstance<Stem.SoundBank>().AddSound(Clip("Fanfare", 4f));
            SaveManager.loadMask = SaveLoadMask.NEW_GAME_LOAD;
            TrackPlayer tracks = Sources("Level Music");
            GarneZo.Audio.MusicPlayer player = null;
            Engine.Build(() =>
            {
                player = tracks.gameObject.AddComponent<GarneZo.Audio.MusicPlayer>();
                With(player, "levelJingle", fanfare.ID);
                With(player, "_tracks", new List<AudioClip> { Clip("First", 20f), Clip("Second", 20f) });
            });
            // Adding the component during the build makes it MusicPlayer.Current.
            Assert.Same(player, GarneZo.Audio.MusicPlayer.Current);

            Engine.Run(13.5f, 0.1f);
            // Nothing plays for the first 13.5 s; by 14.5 s a song has started.
            Assert.False(tracks.PrimarySource.source.isPlaying);
            Engine.Run(1f, 0.1f);
            string opening = Now(tracks.PrimarySource);
            Engine.Run(23.5f, 0.1f);
            // A SortedSet makes the check independent of order: after a further 23.5 s (past a
            // 20-second song) the player must have played both First and Second, each at volume 1.
            Assert.Equal("First:1 Second:1", string.Join(" ", new SortedSet<string> { opening, Now(tracks.PrimarySource) }));

            player.PlayTrackOneShot(Clip("Record", 5f));
            Engine.Run(1f, 0.1f);
            // A jukebox one-shot takes over the primary source within a second.
            Assert.Equal("Record:1", Now(tracks.PrimarySource));
            Engine.Run(6f, 0.1f);
            // Once the 5-second Record ends, the playlist carries on with one of its own songs.
            Assert.NotEqual("Record", tracks.PrimarySource.track.name);

            player.SceneLoadOut();
            // SceneLoadOut clears Current at once, and 3.5 s later the component is destroyed,
            // which Unity's overloaded == reports as null.
            Assert.Null(GarneZo.Audio.MusicPlayer.Current);
            Engine.Run(3.5f, 0.1f);
            Assert.True(player == null);
        }

        internal static AmbienceZone Zone(string name, bool isDefault, AudioClip day, AudioClip night, TrackList songs)
        {
            // Every zone setting fades in over 1 s to 0.6 unless another volume is given.
            TrackSettings Settings(AudioClip clip, float volume = 0.6f) => new TrackSettings { track = clip, volume = volume, fadeTime = 1, fadeType = FadeType.FadeInTo };
            AmbienceZone zone = null;
            Engine.Build(() =>
            {
                zone = new GameObject(name).AddComponent<AmbienceZone>();
                zone.isDefault = isDefault;
                zone.ambience = Sources(name + " ambience");
                zone.dayAmbience = Settings(day);
                zone.nightAmbience = Settings(night);
                zone.dayTracks = songs;
                zone.nightTracks = new TrackList();
                zone.jingleTracks = new TrackSettings[0];
                // The battle track and the tension track share one empty settings object.
                zone.battleTrack = zone.tensionTrack = new TrackSettings();
                zone.initialDelay = 0;
                new GameObject("Volume").transform.SetParent(zone.transform);
                // The zone's trigger volume is a BoxCollider on its first child.
                zone.transform.GetChild(0).gameObject.AddComponent<BoxCollider>().isTrigger = true;
            });
            return zone;
        }

        [Fact]
        public void AmbienceFollowsTheZoneTheMusicCarriesOverAndTheZoneIsSavedAndRestored()
        {
            // These statics and the carry-over settings outlive a test, so they are cleared before
            // zones are built.
            AmbienceZone.defaultZone = AmbienceZone.currentAmbience = AmbienceZone.lastAmbience = AmbienceZone.currentMusic = null;
            CarryOverTrackPlayer.carryOverSettings = null;
            Titles();
            new GameObject("Enemies").AddComponent<EnemyManager>().encounterState = EncounterState.OutOfEncounter;
            TrackPlayer music = AmbienceZone.carryOverMusicPlayer = Sources("Carried music");
            AmbienceZone meadow = Zone("Meadow", true, Clip("Birds"), Clip("Crickets"), new TrackList { new TrackSettings { track = Clip("Song", 200f), fadeType = FadeType.FadeInTo } });
            AmbienceZone cave = Zone("Cave", false, Clip("Drips"), null, new TrackList());
            cave.title = cave.gameObject.AddComponent<LocationTitleZone>();
            cave.title.areaTitle = "Dripping Cave";
            Engine.Run(1.5f);
            // After 1.5 s the meadow, the default zone, plays its night clip Crickets at 0.6, and
            // its Song plays at 1 on the carried-over music player.
            Assert.Equal("Crickets:0.6 Song:1", Now(meadow.ambience.PrimarySource) + " " + Now(music.PrimarySource));

            cave.PlayTracks();
            // A count of 1 means the player has entered the cave. Drips fades in to 0.6, Crickets
            // fades to 0, and Song keeps playing because the cave's song list is empty.
            cave.TrackActiveZones(1);
            Engine.Run(2.5f);
            Assert.Equal("Drips:0.6 Crickets:0 Song:1", Now(cave.ambience.PrimarySource) + " " + Now(meadow.ambience.PrimarySource) + " " + Now(music.PrimarySource));
            EventHandler.OnSaveMiscLevelInfo();
            // Saving records the name of the active ambience zone.
            Assert.Equal("Cave", SaveManager.activeSave.ambienceTrack);

            // Leaving the cave brings back the meadow's Crickets at 0.6.
            cave.TrackActiveZones(-1);
            Engine.Run(2.5f);
            Assert.Equal("Drips:0 Crickets:0.6", Now(cave.ambience.PrimarySource) + " " + Now(meadow.ambience.PrimarySource));
            // Loading restores the saved Cave ambience and shows the cave's area title.
            EventHandler.OnLoadMiscLevelInfo();
            Engine.Run(2.5f);
            Assert.Equal("Drips:0.6 Crickets:0", Now(cave.ambience.PrimarySource) + " " + Now(meadow.ambience.PrimarySource));
            Assert.Equal("Dripping Cave", LocationTitleController.Instance.GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void LegacyZonesLatchOnEnterFollowDayAndNightAndAreSaved()
        {
            // The latched enter zone is static, so it is cleared first.
            AmbientZone.currentEnterZone = null;
            TOD_Sky sky = new GameObject("Sky").AddComponent<TOD_Sky>();
            Engine.Build(() => new GameObject("Game").AddComponent<GameManager>().skyDome = sky);
            Tracks(Sources("Music"));
            TrackPlayer level = null, harbor = null;
            Engine.Build(() =>
            {
                level = Sources("Level", Clip("Wind"), Clip("Owls"));
                level.gameObject.AddComponent<LevelSettings>();
                // The test does not add this AmbientZone itself; it comes with LevelSettings.
                level.GetComponent<AmbientZone>().ambfadeTime = 1f;
                harbor = Sources("Harbor", Clip("Gulls"), Clip("Waves"));
                AmbientZone zone = harbor.gameObject.AddComponent<AmbientZone>();
                // EnterZone here plays at 0.8 by day and 0.3 at night, with a 1 s fade.
                zone.zoneType = AmbientZoneType.EnterZone;
                zone.volume = 0.8f;
                zone.nightVolume = 0.3f;
                zone.ambfadeTime = 1f;
            });
            AmbientZone port = harbor.GetComponent<AmbientZone>();
            Engine.Run(1.5f);
            // With no zone entered, the level's day clip Wind plays at 1.
            Assert.Equal("Wind:1", Now(level.PrimarySource));

            port.ChangeActiveZoneCount(1);
            Engine.Run(1.5f);
            port.ChangeActiveZoneCount(-1);
            // The harbor stays latched as the current enter zone even after the count goes back to
            // 0, so Wind stays at 0 and Gulls at 0.8.
            Assert.Same(port, AmbientZone.currentEnterZone);
            Assert.Equal("Wind:0 Gulls:0.8", Now(level.PrimarySource) + " " + Now(harbor.PrimarySource));

            // At hour 22 PlayAmbience switches to the night clip: Waves plays at the night volume
            // 0.3 on the secondary source, and Gulls goes to 0.
            sky.Cycle.Hour = 22f;
            port.PlayAmbience();
            Engine.Run(1.5f);
            Assert.Equal("Gulls:0 Waves:0.3", Now(harbor.PrimarySource) + " " + Now(harbor.SecondarySource));

            EventHandler.OnSaveMiscLevelInfo();
            Assert.Equal("Harbor", SaveManager.activeSave.ambienceTrack);
            // The latch is cleared and the sound stopped, so only the load can bring the harbor
            // back.
            AmbientZone.currentEnterZone = null;
            port.StopAll();
            Engine.Run(1.5f);
            EventHandler.OnLoadMiscLevelInfo();
            Engine.Run(1.5f);
            Assert.Equal("Gulls:0 Waves:0.3", Now(harbor.PrimarySource) + " " + Now(harbor.SecondarySource));
            Assert.Same(port, AmbientZone.currentEnterZone);
        }
    }
}
