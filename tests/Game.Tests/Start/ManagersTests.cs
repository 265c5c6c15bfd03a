/*
 * Each test brings up the island through Play or Island, builds a little level content or sets
 * manager state directly, and lets game time pass with Program.Run. It then reads the result off
 * the manager singletons: the music players, the garbage timestamps, the quest log, the sky and
 * camera, the save list, and a build settings terrain check. Every test except the terrain check
 * ends by asserting that errors is empty.
 */
using System.Collections.Generic;
using GarneZo.Audio;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's managers, sky, music and ground, as the jobs from `play`'s island read them.</summary>
    public class ManagersTests : IslandTest
    {
        [Fact]
        public void AnAmbienceZoneOfTheLevelStartsItsSongOnTheCarriedMusicPlayerOutOfCombat()
        {
            Play();
            Engine.Build(() =>
            {
                AmbienceZone meadow = new GameObject("Meadow").AddComponent<AmbienceZone>();
                // A default zone with a 1 s initial delay and one day track; the night and jingle
                // lists are empty, and battle and tension share one blank track.
                meadow.isDefault = true;
                meadow.initialDelay = 1;
                meadow.dayTracks = new List<TrackSettings> { new TrackSettings { track = new AudioClip { name = "Meadow Song", length = 60f }, fadeType = FadeType.FadeInTo } };
                meadow.nightTracks = new List<TrackSettings>();
                meadow.jingleTracks = new TrackSettings[0];
                meadow.battleTrack = meadow.tensionTrack = new TrackSettings();
                meadow.windController = new AudioSourceController(meadow.gameObject.AddComponent<AudioSource>());
            });
            // Two seconds covers the 1 s delay before the song starts.
            Program.Run(2f);

            // The enemy manager instance is the component on the game manager.
            Assert.Same(GameManager.Instance.GetComponent<EnemyManager>(), EnemyManager.instance);
            Assert.Equal("Meadow Song", AmbienceZone.carryOverMusicPlayer.PrimarySource.track.name);
            Assert.True(AmbienceZone.carryOverMusicPlayer.PrimarySource.source.isPlaying);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ThePlayersCallForGarbageCollectionIsHeardOnTheIsland()
        {
            Play();
            // The static stamps are set directly; half a second later the collected stamp has been
            // reset below 1, which shows that a collection ran.
            GarbageManager.lasttimecollected = 400f;
            GarbageManager.lasttimecalled = 29.9f;
            Program.Run(0.5f);

            Assert.True(GarbageManager.lasttimecollected < 1f);
            Assert.Equal("", errors);
        }

        [Fact]
        public void AcceptingAQuestFromABoardOpensItsEntryInTheQuestLog()
        {
            Play();
            // A quest built in code with a title, an agent NPC and one step holding a single
            // TalkTo task, whose owner links back to the quest.
            Quest_Template quest = ScriptableObject.CreateInstance<Quest_Template>();
            quest.m_Title = "Fetch water";
            Quest_Board board = null;
            Quest_Note note = null;
            Engine.Build(() =>
            {
                NPC giver = new GameObject("Mara").AddComponent<NPC>();
                giver.npcProfile = ScriptableObject.CreateInstance<NPCProfile>();
                giver.npcProfile.m_NPCName = "Mara";
                quest.m_QuestAgent = giver.gameObject;
                quest.m_QuestSteps.Add(new Quest_Step { m_StepQuestOwner = quest });
                quest.m_QuestSteps[0].m_QuestStepTasks.Add(new Quest_Task { m_TypeOfTask = Quest_Task.TypeOfTask.TalkTo, m_NPC = giver.gameObject, m_TaskQuestOwner = quest, m_TaskTitle = "Talk to Mara" });
                board = Scenes.Wire(new GameObject("Quest_Board").AddComponent<Quest_Board>());
                note = new GameObject("Note").AddComponent<Quest_Note>();
                note.m_Quest = quest;
                // The board's title and description text fields are set by name; the title text
                // sits on the board's own object.
                EngineTest.Set(board, "m_QuestTitle", board.gameObject.AddComponent<TextMeshProUGUI>());
                EngineTest.Set(board, "m_QuestDescription", new GameObject("Description").AddComponent<TextMeshProUGUI>());
            });

            // The note is opened before accepting, so the board holds this quest when AcceptQuest
            // runs.
            board.OpenNote(note);
            board.AcceptQuest();

            Quest_Log_Container entry = quest.m_LogContainer.GetComponent<Quest_Log_Container>();
            Assert.Same(Quest_Log._instance.containersParent.transform, entry.transform.parent);
            Assert.Equal(("Fetch water", "Mara", "Talk to Mara"), (entry.questTitle.text, entry.npcName.text, entry.task1Txt.text));
            Assert.Equal("1 active quests", Quest_Log._instance.logSizeTxt.text);
            // One more second of play checks that no errors follow the accept.
            Program.Run(1f);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheSkyBrightensThroughTheMorningWithItsFillLightAndBloom()
        {
            Island();
            TOD_Sky sky = Object.FindObjectOfType<TOD_Sky>();
            sky.Cycle.Hour = 6.5f;
            Program.Run(1f);

            // Precision 1 rounds both values to one decimal place, so an intensity of roughly 0.45
            // to 0.55 passes.
            Assert.Equal(0.5f, sky.Day.LightIntensity, 1);
            Assert.InRange(sky.GetComponentInChildren<Sky_FillLight>().GetComponent<Light>().intensity, 0.1f, 0.2f);
            // The main camera is looked up by its registered name; its post-processing profile's
            // bloom intensity must be 1.
            Assert.Equal(1f, NamedSingleton.namedSingletons["Main Camera New"].Item1.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile.bloom.settings.bloom.intensity);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ANewWorldPlaysTheJingleBeforeTheLevelsSongAndItsSaveNamesTheSong()
        {
            Play();
            Assert.Equal(0.01f, RenderSettings.fogDensity);
            // At 12 s nothing plays on the primary source; three seconds later the level track is
            // on it.
            Program.Run(12f);
            Assert.False(GarneZo.Audio.MusicPlayer.Current.Player.PrimarySource.source.isPlaying);
            Program.Run(3f);
            Assert.Equal("Level Track", GarneZo.Audio.MusicPlayer.Current.Player.PrimarySource.track.name);

            Program.ToMenu();
            // Find returns null if there is no save named Alpha, and reading musicTrack would then
            // throw.
            Assert.Equal("Level Track", SaveManager.saveFiles.Find(f => f.worldName == "Alpha").musicTrack);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ThePiecesTerrainCheckFindsTheIslandsGround()
        {
            Island();
            BuildSettings settings = ScriptableObject.CreateInstance<BuildSettings>();
            // One terrain volume, a unit box at position zero, written into the non-public field.
            EngineTest.Set(settings, "_terrainVolumes", new[] { new BoxCastInfo { position = Vector3.zero, size = Vector3.one } });
            Transform piece = new GameObject("Piece").transform;

            piece.position = Player.Instance.transform.position;
            // At the player's position the check finds ground; two units higher it does not.
            Assert.True(settings.CheckForTerrainObstruction(piece));
            piece.position += Vector3.up * 2f;
            Assert.False(settings.CheckForTerrainObstruction(piece));
        }
    }
}
