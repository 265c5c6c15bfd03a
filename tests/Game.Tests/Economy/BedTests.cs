/*
 * Drives a bed and a jukebox through their public calls in a built island scene, then checks the
 * UI and game state each leaves. The bed test moves the sky clock in real-time steps, so its
 * asserts depend on the one-minute day set at load.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class BedTests : EconomyTest
    {
        [Fact]
        public void BedCanBeUsedFromLateAfternoonAndSleepHealsAndSpeedsTheDay()
        {
            // Starts at 15:30 on a day lasting one real minute, so each real second moves the
            // clock 24 game minutes.
            TOD_Sky sky = LoadIsland(15.5f, 1f);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            player.health.HP = 50;
            Interactable_Bed bed = null;
            Button sleep = Ui<Button>("Sleep");
            Engine.Build(() =>
            {
                bed = Ui<Interactable_Bed>("Bed");
                bed.gameObject.AddComponent<MeshRenderer>();
                Set(bed, "canvasGroup", new GameObject("Canvas"));
                Set(bed, "sleepButton", sleep);
            });
            Engine.Step(0.02f);
            bed.Select();
            Assert.False(sleep.interactable);

            // 1.5 s moves the clock 36 game minutes, to about 16:06, which is late enough to
            // enable the Sleep button.
            Engine.Run(1.5f, 0.05f);
            Assert.True(sleep.interactable);
            sleep.onClick.AddListener(bed.Sleep);
            sleep.onClick.Invoke();

            // Sleeping adds 20 HP to the 50 set above and shortens the day to 0.05 minutes, three
            // real seconds.
            Assert.Equal(70, player.health.HP);
            Assert.False(sleep.interactable);
            Assert.Equal(0.05f, sky.GetComponent<TOD_Time>().DayLengthInMinutes);
            Assert.True(Interactable_Bed.isSleeping);
            // 3.1 s covers more than one of those three-second days, after which the bed no longer
            // reports sleeping.
            Engine.Run(3.1f, 0.05f);
            Assert.False(Interactable_Bed.isSleeping);
        }
    
        [Fact]
        public void JukeboxStepsThroughSongsWrappingAndPlaysTheShownOne()
        {
            AudioClip first = new AudioClip(), second = new AudioClip();
            JukeboxController jukebox = Scenes.Wire(Ui<JukeboxController>("Jukebox"));
            jukebox.songs = new[] { new SongClip { clip = first, name = "Sea Shanty" }, new SongClip { clip = second, name = "Lullaby" } };
            jukebox.playSettings = new GarneZo.Audio.TrackSettings();

            jukebox.OpenUI();
            jukebox.PreviousTrack();
            Assert.Equal("Sea Shanty", jukebox.trackText.text);
            jukebox.NextTrack();
            jukebox.Play();

            Assert.Equal("Lullaby", jukebox.trackText.text);
            // Play hands the shown song's clip, not only its name, to the play settings.
            Assert.Same(second, jukebox.playSettings.track);
            Assert.True(jukebox.stopButton.interactable);
        }
    }
}
