using System.Collections.Generic;
using UnityEngine;

/// <summary>The island's managers, its sky's effects and its level music, as the gameplay scenes hold them.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The GameManager's object, kept across loads with it: the music player it hands to the ambience zones, the
    /// EnemyManager the zones and the garbage collection read, and the GarbageManager that collects when the player asks.
    /// </summary>
    private static void Managers(GameManager manager)
    {
        manager.carryOverPlayer = Add<TrackPlayer>("Carry Over Music", manager.transform);
        manager.carryOverPlayer.Reset();
        manager.gameObject.AddComponent<EnemyManager>();
        manager.gameObject.AddComponent<GarbageManager>();
    }

    /// <summary>The Quest_Manager with its log entry prefab, which each accepted quest copies into the quest log.</summary>
    public static Quest_Manager Quests()
    {
        GameObject entry = new GameObject("Quest Log Container");
        entry.SetActive(false);
        Quest_Manager quests = Add<Quest_Manager>("Quest_Manager");
        quests.m_QuestLogContainer = Wire(entry.AddComponent<Quest_Log_Container>()).gameObject;
        Wire(quests);
        return quests;
    }

    /// <summary>
    /// The sky dome's day cycle: light brightening through the morning and dimming through the afternoon, bloom, the wind
    /// zone it blows the clouds with, whose wind is rolled each day as the window from 10 to 16 h opens and calmed as it
    /// closes; and the fill light beside the sun, dim and blue at night, brightest and warm at noon.
    /// </summary>
    private static void SkyEffects(TOD_Sky sky)
    {
        DayCycle_EventsController cycle = sky.gameObject.AddComponent<DayCycle_EventsController>();
        cycle.skyDome = sky;
        cycle.windZone = Add<WindZone>("Wind", sky.transform);
        cycle.windTimeframe = new Vector2(10f, 16f);
        cycle.morningLightIntensity = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        cycle.afternoonLightIntensity = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        cycle.morningBloomIntensity = cycle.afternoonBloomIntensity = cycle.nightBloomIntensity = cycle.currentBloomCurve = AnimationCurve.Constant(0f, 1f, 1f);
        Sky_FillLight fill = Add<Light>("Fill Light", sky.transform).gameObject.AddComponent<Sky_FillLight>();
        fill.lightColor = new Gradient();
        Color night = new Color(0.4f, 0.5f, 0.8f), noon = new Color(1f, 0.95f, 0.85f);
        fill.lightColor.SetKeys(new[] { new GradientColorKey(night, 0.2f), new GradientColorKey(noon, 0.5f), new GradientColorKey(night, 0.8f) }, new[] { new GradientAlphaKey(1f, 0f) });
        fill.lightLevel = new AnimationCurve(new Keyframe(0.2f, 0.1f), new Keyframe(0.5f, 0.6f), new Keyframe(0.8f, 0.1f));
    }

    /// <summary>
    /// The level music's jingle, which a new or loaded world plays before the songs; the TrackManager with its music and
    /// ambience players; the LevelSettings that hand it the level's song, with the default ambient zone; the scene's fog
    /// and bloom.
    /// </summary>
    private static void LevelMusic(GarneZo.Audio.MusicPlayer music, AudioClip song)
    {
        Set(music, "levelJingle", ScriptableObject.CreateInstance<Stem.SoundBank>().AddSound(new AudioClip { name = "Level Jingle", length = 4f }).ID);

        TrackManager tracks = Add<TrackManager>("TrackManager");
        TrackPlayer trackMusic = Add<TrackPlayer>("Music", tracks.transform);
        TrackPlayer trackAmbience = Add<TrackPlayer>("Ambience", tracks.transform);
        trackMusic.Reset();
        trackAmbience.Reset();
        Set(tracks, "trackPlayers", new[] { trackMusic, trackAmbience });
        tracks.musicPlayer = new MusicPlayer { daytracks = new List<TrackTOD>(), nightTracks = new List<TrackTOD>() };

        TrackPlayer ambience = Add<TrackPlayer>("Level Settings");
        ambience.Reset();
        ambience.gameObject.AddComponent<AmbientZone>().trackPlayer = ambience;
        LevelSettings level = ambience.gameObject.AddComponent<LevelSettings>();
        level.dayTracks = new List<TrackTOD> { new TrackTOD { name = song.name, track = song } };
        level.nightTracks = new List<TrackTOD>();

        SceneEffectsManager effects = Add<SceneEffectsManager>("SceneEffectsManager");
        effects.fogAmount = 0.01f;
        effects.bloomAmount = 1f;
    }
}
