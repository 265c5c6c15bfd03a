/*
 * Checks NPC dialogue and the readable props. The NPC test loads a scene at 9 o'clock through
 * ClockWorld, so a greeting with a time placeholder is filled from the clock, and then steps
 * through sentences, answers, the button row and the remark bubble. The second test wires a note,
 * a sign and an item scroll and checks what each one shows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.ClockJobs
{
    /// <summary>J31-J32: NPC dialogue, notes, signs and item scrolls.</summary>
    public class DialogueTests : ClockTest
    {
        [Fact]
        public void NpcDialogueFillsSentencesShowsOneButtonAndPassesTheAnswer()
        {
            NPC npc = null;
            // Loading at hour 9 makes the [time] placeholder in the greeting read as morning.
            ClockWorld.Load(9f, more: s =>
            {
                npc = New<NPC>("Mara");
                npc.npcProfile = ScriptableObject.CreateInstance<NPCProfile>();
                npc.npcProfile.m_NPCName = "Mara";
                npc.npcProfile.greetingSentences = new[] { "Good [time], traveller." };
                npc.npcUI = Scenes.Wire(New<NPCUI>("NPC UI"));
                npc.npcUI.answerButtons = new[] { Answer(), Answer() };
            });
            int picked = -1;
            // The listener stores the answer index the NPC holds when its answer event fires.
            npc.answer.AddListener(() => picked = npc.selectedAnswer);

            npc.OpenDialogue();
            npc.PopulateGenericSentence(SentenceType.greeting);
            Assert.Equal("Good morning, traveller.", npc.npcUI.dialogueSentence.text);
            npc.PopulateGenericSentence(SentenceType.restock);
            Assert.Equal("I'm sold out, not sure when I'll have any more items. Ask the devs.", npc.npcUI.dialogueSentence.text);

            npc.PopulateAnswers(new[] { "Yes", "No" });
            Assert.Equal("No", npc.npcUI.answerButtons[1].answerText.text);
            // AnswerClick(1) fires the answer event with index 1; ShowButton for a quest then
            // shows the quest button and hides the next button and the answers.
            npc.AnswerClick(1);
            npc.ShowButton(ButtonType.quest);
            Assert.Equal(1, picked);
            Assert.Equal((true, false, false), (npc.npcUI.questButton.gameObject.activeSelf, npc.npcUI.nextButton.gameObject.activeSelf, npc.npcUI.answerButtons[0].answerButton.gameObject.activeSelf));

            npc.PopulateRemark("Lovely weather.");
            // A remark is held back while the dialogue is open; once CloseDialogue has run, the
            // same call shows it under the NPC's name.
            Assert.False(npc.npcUI.uiRemarkGroup.activeSelf);
            npc.CloseDialogue();
            npc.PopulateRemark("Lovely weather.");
            Assert.Equal(("Mara", true), (npc.npcUI.remarkName.text, npc.npcUI.uiRemarkGroup.activeSelf));
            // After 4.1 s of 0.1 s frames the remark has hidden itself again.
            Engine.Run(4.1f, 0.1f);
            Assert.False(npc.npcUI.uiRemarkGroup.activeSelf);
        }

        [Fact]
        public void NotesSignsAndScrollsShowTheirText()
        {
            NoteController note = Scenes.Wire(New<NoteController>("Note"));
            note.noteTitle = "Diary";
            note.noteText = "Day one.";
            // Three looks are given, and after the first frame exactly one of them is active.
            note.notePrefabs = new[] { new GameObject("Look A"), new GameObject("Look B"), new GameObject("Look C") };
            Signpost sign = Scenes.Wire(New<Signpost>("Sign"));
            sign.textMesh = new[] { New<TextMeshPro>("Front"), New<TextMeshPro>("Back") };
            ItemScroll scroll = Scenes.Wire(New<ItemScroll>("Scroll"));
            scroll.gameObject.AddComponent<HighlightPlus.HighlightEffect>();
            scroll.scrollMeshes = new[] { new GameObject("Scroll A"), new GameObject("Scroll B") };
            scroll.setMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
            ItemProfile sword = ScriptableObject.CreateInstance<ItemProfile>();
            // Puts the scroll's item in the Fisherman set, which picks the band material and the
            // outline colour checked below.
            Set(sword, "_itemSet", ItemSet.Fisherman);
            Engine.Step(0.1f);

            Assert.Single(note.notePrefabs, n => n.activeSelf);
            note.Select();
            Assert.Equal(("Diary", "Day one.", true), (note.titleText.text, note.sentenceText.text, note.UIGroup.activeSelf));
            note.DeSelect();
            Assert.False(note.UIGroup.activeSelf);

            sign.OpenUI();
            sign.inputField.text = "Keep out";
            // SetText copies the input field's text into signText and onto both faces of the sign.
            sign.SetText();
            Assert.Equal(("Keep out", "Keep out", "Keep out"), (sign.signText, sign.textMesh[0].text, sign.textMesh[1].text));

            scroll.SetScroll(sword);
            // One of the two scroll meshes is shown, the band takes the second set material, and
            // the outline takes the Fisherman set's colour.
            Assert.Single(scroll.scrollMeshes, m => m.activeSelf);
            Assert.Same(scroll.setMaterials[1], scroll.itemBand.sharedMaterial);
            Assert.Equal(UIColorLibrary.weaponSetColors[ItemSet.Fisherman], scroll.GetComponent<HighlightPlus.HighlightEffect>().outlineColor);
        }

        private static Answer Answer()
        {
            // A single object carries both the Button and its text.
            GameObject go = new GameObject("Answer");
            return new Answer { answerButton = go.AddComponent<Button>(), answerText = go.AddComponent<TextMeshProUGUI>() };
        }
    }
}
