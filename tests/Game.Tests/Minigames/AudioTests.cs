using System.Collections.Generic;
using Febucci.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    public class AudioTests : MinigameTest
    {
        private static AudioClip Clip(string name, float length = 60f)
        {
            return new AudioClip { name = name, length = length };
        }

        /// <summary>A two-source player as the editor's Reset sets it up.</summary>
        private static TrackPlayer Player(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<AudioSource>();
            go.AddComponent<AudioSource>();
            TrackPlayer p = go.AddComponent<TrackPlayer>();
            p.Reset();
            return p;
        }

        private static void Titles()
        {
            Engine.Build(() =>
            {
                GameObject hud = new GameObject("Title");
                hud.AddComponent<TextMeshProUGUI>();
                hud.AddComponent<LocationTitleController>().textAnimator = hud.AddComponent<TextAnimatorPlayer>();
            });
        }

        /// <summary>The persistent music manager over the given player, with a day playlist.</summary>
        private static void Tracks(TrackPlayer music, params TrackTOD[] day)
        {
            Engine.Build(() =>
            {
                TrackManager manager = new GameObject("Tracks").AddComponent<TrackManager>();
                With(manager, "trackPlayers", new[] { music, Player("Ambience") });
                manager.musicPlayer = new MusicPlayer { daytracks = new List<TrackTOD>(day), nightTracks = new List<TrackTOD>() };
            });
        }

        private static TrackTrigger Trigger(string track, FadeType fade, float time = 2f, float volume = 0.8f)
        {
            TrackTrigger t = new GameObject(track + " trigger").AddComponent<TrackTrigger>();
            t.musicTrackSettings = new TrackFadeSettings { trackName = track, track = TrackType.Music, fade = fade, fadeTime = time, volume = volume };
            t.areaTitle = track;
            return t;
        }

        [Fact]
        public void TriggersFadeCrossfadeOverlayStopResumeAndTheNextSongFollows()
        {
            Titles();
            new GameObject("Enemies").AddComponent<EnemyManager>().encounterState = EncounterState.Passive;
            LevelSettings level = Player("Level").gameObject.AddComponent<LevelSettings>();
            level.timeBetweenTracks = 5f;
            level.fadetime = 1f;
            AudioClip theme = Clip("Theme", 30f), battle = Clip("Battle", 30f), jingle = Clip("Jingle", 1f);
            TrackPlayer music = Player("Music");
            Tracks(music, new TrackTOD { name = "Theme", track = theme }, new TrackTOD { name = "Battle", track = battle, volume = 0.5f });

            Trigger("Theme", FadeType.FadeOutTo).TriggerAudio();
            Engine.Run(1.1f);
            Assert.Same(theme, music.PrimarySource.track);
            Assert.True(music.PrimarySource.source.isPlaying);
            Assert.Equal(0.8f, music.PrimarySource.volume, 3);

            Trigger("Battle", FadeType.Cross).TriggerAudio();
            Engine.Run(1f);
            Assert.True(music.PrimarySource.volume > 0.2f && music.SecondarySource.volume > 0.2f);
            Engine.Run(1.1f);
            Assert.Same(battle, music.PrimarySource.track);
            Assert.Equal(0.8f, music.PrimarySource.volume, 3);
            Assert.Equal(0f, music.SecondarySource.volume, 3);

            TrackManager.OverlaySound(TrackType.Music, jingle, 1f, 0.25f);
            Engine.Run(0.6f);
            Assert.Equal(0.25f, music.PrimarySource.volume, 3);
            Assert.Same(jingle, music.SecondarySource.track);
            Engine.Run(1.5f);
            Assert.Equal(0.8f, music.PrimarySource.volume, 3);

            Trigger("Stop", FadeType.Stop, 1f).TriggerAudio();
            Engine.Run(1.1f);
            Assert.Equal(0f, music.PrimarySource.volume);
            Trigger("Resume", FadeType.Resume, 1f).TriggerAudio();
            Engine.Run(1.1f);
            Assert.True(music.PrimarySource.source.isPlaying);
            Assert.Equal(0.8f, music.PrimarySource.volume, 3);

            Engine.Run(30f, 0.1f);
            Assert.True(music.PrimarySource.track == battle && music.PrimarySource.source.isPlaying, Errors);
            Assert.Equal(0.5f, music.PrimarySource.volume, 3);
        }
    
        [Fact]
        public void TheLevelPlaylistWaitsForTheJinglePlaysInTurnAndTakesAJukeboxSong()
        {
            Stem.SoundBank bank = ScriptableObject.CreateInstance<Stem.SoundBank>();
            Stem.Sound fanfare = bank.AddSound(Clip("Fanfare", 4f));
            AudioClip first = Clip("First", 20f), second = Clip("Second", 20f), record = Clip("Record", 5f);
            SaveManager.loadMask = SaveLoadMask.NEW_GAME_LOAD;
            TrackPlayer tracks = null;
            GarneZo.Audio.MusicPlayer player = null;
            Engine.Build(() =>
            {
                tracks = Player("Level Music");
                player = tracks.gameObject.AddComponent<GarneZo.Audio.MusicPlayer>();
                With(player, "levelJingle", fanfare.ID);
                With(player, "_tracks", new List<AudioClip> { first, second });
            });
            Assert.Same(player, GarneZo.Audio.MusicPlayer.Current);

            Engine.Run(13.5f, 0.1f);
            Assert.False(tracks.PrimarySource.source.isPlaying);
            Engine.Run(1f, 0.1f);
            AudioClip opening = tracks.PrimarySource.track;
            Assert.True(opening == first || opening == second);
            Assert.True(tracks.PrimarySource.source.isPlaying);
            Engine.Run(23.5f, 0.1f);
            Assert.NotSame(opening, tracks.PrimarySource.track);
            Assert.True(tracks.PrimarySource.source.isPlaying);

            player.PlayTrackOneShot(record);
            Engine.Run(1f, 0.1f);
            Assert.Same(record, tracks.PrimarySource.track);
            Engine.Run(6f, 0.1f);
            Assert.NotSame(record, tracks.PrimarySource.track);

            player.SceneLoadOut();
            Assert.Null(GarneZo.Audio.MusicPlayer.Current);
            Engine.Run(3.5f, 0.1f);
            Assert.True(player == null);
        }
    
        private static GarneZo.Audio.TrackSettings Settings(AudioClip clip, float volume = 0.6f)
        {
            return new GarneZo.Audio.TrackSettings { track = clip, volume = volume, fadeTime = 1, fadeType = FadeType.FadeInTo };
        }

        private static GarneZo.Audio.AmbienceZone Ambience(string name, bool isDefault, AudioClip day, AudioClip night, params AudioClip[] songs)
        {
            GarneZo.Audio.AmbienceZone zone = null;
            Engine.Build(() =>
            {
                zone = new GameObject(name).AddComponent<GarneZo.Audio.AmbienceZone>();
                zone.isDefault = isDefault;
                zone.ambience = Player(name + " ambience");
                zone.dayAmbience = Settings(day);
                zone.nightAmbience = night ? Settings(night) : new GarneZo.Audio.TrackSettings();
                zone.dayTracks = new List<GarneZo.Audio.TrackSettings>();
                foreach (AudioClip song in songs)
                {
                    zone.dayTracks.Add(Settings(song, 1f));
                }
                zone.nightTracks = new List<GarneZo.Audio.TrackSettings>();
                zone.jingleTracks = new GarneZo.Audio.TrackSettings[0];
                zone.battleTrack = new GarneZo.Audio.TrackSettings();
                zone.tensionTrack = new GarneZo.Audio.TrackSettings();
                zone.initialDelay = 0;
                GameObject volume = new GameObject(name + " volume");
                volume.transform.SetParent(zone.transform);
                volume.AddComponent<BoxCollider>().isTrigger = true;
            });
            return zone;
        }

        [Fact]
        public void AmbienceFollowsTheZoneTheMusicCarriesOverAndTheZoneIsSavedAndRestored()
        {
            GarneZo.Audio.AmbienceZone.defaultZone = GarneZo.Audio.AmbienceZone.currentAmbience = GarneZo.Audio.AmbienceZone.lastAmbience = null;
            GarneZo.Audio.AmbienceZone.currentMusic = GarneZo.Audio.AmbienceZone.currentCombat = null;
            GarneZo.Audio.CarryOverTrackPlayer.carryOverSettings = null;
            Titles();
            new GameObject("Enemies").AddComponent<EnemyManager>().encounterState = EncounterState.OutOfEncounter;
            TrackPlayer music = Player("Carried music");
            GarneZo.Audio.AmbienceZone.carryOverMusicPlayer = music;
            AudioClip birds = Clip("Birds"), crickets = Clip("Crickets"), drips = Clip("Drips"), song = Clip("Song", 200f);
            GarneZo.Audio.AmbienceZone meadow = Ambience("Meadow", true, birds, crickets, song);
            GarneZo.Audio.AmbienceZone cave = Ambience("Cave", false, drips, null);
            cave.title = cave.gameObject.AddComponent<LocationTitleZone>();
            cave.title.areaTitle = "Dripping Cave";
            Engine.Run(1.5f);
            Assert.Same(crickets, meadow.ambience.PrimarySource.track);
            Assert.Equal(0.6f, meadow.ambience.PrimarySource.volume, 3);
            Assert.Same(song, music.PrimarySource.track);

            cave.PlayTracks();
            cave.TrackActiveZones(1);
            Engine.Run(2.5f);
            Assert.Same(drips, cave.ambience.PrimarySource.track);
            Assert.Equal(0.6f, cave.ambience.PrimarySource.volume, 3);
            Assert.Equal(0f, meadow.ambience.PrimarySource.volume, 3);
            Assert.True(music.PrimarySource.source.isPlaying && music.PrimarySource.track == song);
            EventHandler.OnSaveMiscLevelInfo();
            Assert.Equal("Cave", SaveManager.activeSave.ambienceTrack);

            cave.TrackActiveZones(-1);
            Engine.Run(2.5f);
            Assert.Same(meadow, GarneZo.Audio.AmbienceZone.currentAmbience);
            Assert.Equal(0.6f, meadow.ambience.PrimarySource.volume, 3);
            Assert.Equal(0f, cave.ambience.PrimarySource.volume, 3);

            EventHandler.OnLoadMiscLevelInfo();
            Engine.Run(2.5f);
            Assert.Same(cave, GarneZo.Audio.AmbienceZone.currentAmbience);
            Assert.Equal(0.6f, cave.ambience.PrimarySource.volume, 3);
            Assert.Equal("Dripping Cave", LocationTitleController.Instance.GetComponent<TextMeshProUGUI>().text);
        }
    
        /// <summary>A legacy zone: day clip on the first source, night clip on the second.</summary>
        private static TrackPlayer DayNight(TrackPlayer p, AudioClip day, AudioClip night)
        {
            p.PrimarySource.track = day;
            p.SecondarySource.track = night;
            return p;
        }

        [Fact]
        public void LegacyZonesLatchOnEnterFollowDayAndNightAndAreSaved()
        {
            AmbientZone.currentEnterZone = null;
            TOD_Sky sky = new GameObject("Sky").AddComponent<TOD_Sky>();
            Engine.Build(() => new GameObject("Game").AddComponent<GameManager>().skyDome = sky);
            Tracks(Player("Music"));
            AudioClip wind = Clip("Wind"), owls = Clip("Owls"), gulls = Clip("Gulls"), waves = Clip("Night waves");
            LevelSettings level = null;
            AmbientZone harbor = null;
            Engine.Build(() =>
            {
                level = DayNight(Player("Level"), wind, owls).gameObject.AddComponent<LevelSettings>();
                harbor = DayNight(Player("Harbor"), gulls, waves).gameObject.AddComponent<AmbientZone>();
                harbor.zoneType = AmbientZoneType.EnterZone;
                harbor.volume = 0.8f;
                harbor.nightVolume = 0.3f;
                harbor.ambfadeTime = 1f;
            });
            level.defaultZone.ambfadeTime = 1f;
            TrackPlayer levelSources = level.GetComponent<TrackPlayer>(), harborSources = harbor.GetComponent<TrackPlayer>();
            Engine.Run(1.5f);
            Assert.True(levelSources.PrimarySource.source.isPlaying, Errors);
            Assert.Equal(1f, levelSources.PrimarySource.volume, 3);

            harbor.ChangeActiveZoneCount(1);
            Engine.Run(1.5f);
            Assert.Same(harbor, AmbientZone.currentEnterZone);
            Assert.Equal(0f, levelSources.PrimarySource.volume, 3);
            Assert.Equal(0.8f, harborSources.PrimarySource.volume, 3);
            harbor.ChangeActiveZoneCount(-1);
            Assert.Same(harbor, AmbientZone.currentEnterZone);

            sky.Cycle.Hour = 22f;
            harbor.PlayAmbience();
            Engine.Run(1.5f);
            Assert.Equal(0.3f, harborSources.SecondarySource.volume, 3);
            Assert.Equal(0f, harborSources.PrimarySource.volume, 3);

            EventHandler.OnSaveMiscLevelInfo();
            Assert.Equal("Harbor", SaveManager.activeSave.ambienceTrack);
            AmbientZone.currentEnterZone = null;
            harbor.StopAll();
            Engine.Run(1.5f);
            EventHandler.OnLoadMiscLevelInfo();
            Engine.Run(1.5f);
            Assert.Same(harbor, AmbientZone.currentEnterZone);
            Assert.Equal(0.3f, harborSources.SecondarySource.volume, 3);
        }
    }
}
