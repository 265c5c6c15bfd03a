/*
 * Plays hands of blackjack against a BlackjackController whose UI parts are built in place and
 * whose deck is a list the test controls. Deck keeps exactly one card in that list, so every draw
 * has a known number, and Deal raises the stake, sets the first card, deals, and then sets the
 * card for later draws. The player starts with 100 gold, and each IncreasePot click stakes 5, so
 * two clicks leave 90. The tests check the payouts, the hand texts, the dealer's draws over time
 * and the statistics.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>A hand of blackjack at the table (J1).</summary>
    public class BlackjackTests : MinigameTest
    {
        /// <summary>
        /// The table reads its cards from this list, which Deck refills with a single card.
        /// </summary>
        private readonly List<PlayingCard> deck = new List<PlayingCard>();
        private Scriptable_Resource gold;
        private Player player;
        private Player_ResourceManager backpack;
        private BlackjackController table;
        private GameObject canvas;

        private void Table()
        {
            canvas = new GameObject("Canvas");
            gold = Res(ResourceTypes.GoldCoins);
            player = MakePlayer(Vector3.zero);
            // The backpack starts with 100 gold coins.
            backpack = MakeBackpack(Stack(gold, 100));
            MakeCamera();
            GameObject card = new GameObject("Card");
            PlayingCardUI cardUi = card.AddComponent<PlayingCardUI>();
            cardUi.cardGraphics = new Sprite[1];
            // One Image serves as the card, number and suit image of the card prefab.
            cardUi.cardImage = cardUi.numberImage = cardUi.suitImage = Ui<Image>("Face", card.transform);
            Engine.Build(() =>
            {
                table = new GameObject("Table").AddComponent<BlackjackController>();
                table.interactDistance = 5;
                With(table, "cardPrefab", card);
                With(table, "canvasParent", canvas);
                With(table, "cameraZone", new GameObject("CamZone"));
                With(table, "currency", gold);
                With(table, "pot", new Fuel { text = Ui<TextMeshProUGUI>(), icon = Ui<Image>() });
                With(table, "winnings", new Output { text = Ui<TextMeshProUGUI>(), icon = Ui<Image>(), outline = Ui<Image>(), hoverEffect = new GameObject("Hover") });
                With(table, "cardDeck", deck);
                With(table, "numberSprites", new Sprite[13]);
                table.suitSprites = new Sprite[4];
                table.dealerList = new GameObject("Dealer").transform;
                table.playerList = new GameObject("PlayerHand").transform;
                table.dealerText = Ui<TextMeshProUGUI>();
                table.playerText = Ui<TextMeshProUGUI>();
                table.stayButton = Ui<Button>();
                table.hitButton = Ui<Button>();
                table.dealButton = Ui<Button>();
                // The close button and the bet-max button are the same Button.
                table.closeButton = table.betMaxButton = Ui<Button>();
                table.jacksBlackjackSayings = table.jacksLoseSaying = table.jacksWinSayings = new[] { "Jack" };
                table.textColor = new Color32[3];
                table.enableOnPlay = new GameObject[0];
            });
            table.dealButton.onClick.AddListener(table.StartGame);
            table.hitButton.onClick.AddListener(table.DealPlayerCard);
            table.stayButton.onClick.AddListener(table.PlayerStay);
            // The listeners are added after the build, and OpenUI shows the table before any stake
            // is placed.
            table.OpenUI();
        }

        private void Deck(int number)
        {
            deck.Clear();
            deck.Add(new PlayingCard { number = number, suit = CardSuit.Heart });
        }

        private int Gold => backpack.GetResourceAmount(gold);

        /// <summary>
        /// Each stake click adds 5 gold. The first card is the only card at deal time; the second
        /// card then serves every later draw, and 0.6 s is run so the deal can finish.
        /// </summary>
        private void Deal(int stakeClicks, int firstCard, int secondCard)
        {
            for (int i = 0; i < stakeClicks; i++)
            {
                table.IncreasePot();
            }
            Deck(firstCard);
            table.dealButton.onClick.Invoke();
            Deck(secondCard);
            Engine.Run(0.6f, 0.05f);
        }

        [Fact]
        public void WinPaysDoubleAndDealerDrawsOneCardAStep()
        {
            Table();
            // A 10-gold stake, with the player drawing 10 and 10 for 20 and the dealer showing one
            // card.
            Deal(2, 10, 10);
            Engine.Run(1f, 0.05f);
            Assert.Equal(90, Gold);
            Assert.Equal(2, table.playerList.childCount);
            Assert.Equal(1, table.dealerList.childCount);
            Assert.Equal("Your hand (20)", table.playerText.text);

            Deck(2);
            table.stayButton.onClick.Invoke();
            Engine.Run(0.52f, 0.05f);
            // After Stay the dealer draws 2s: three cards after 0.52 s, so one more card comes
            // each step.
            Assert.Equal(3, table.dealerList.childCount);
            Deck(5);
            Engine.Run(1f, 0.05f);
            Assert.Equal(4, table.dealerList.childCount);
            // With the deck switched to 5, the dealer's fourth card makes 10 + 2 + 2 + 5 = 19, and
            // the player's 20 wins.
            Assert.Equal("Jack (19)", table.dealerText.text);
            Assert.Equal("Win! (20)", table.playerText.text);

            table.TakeWinnings();
            // A win pays double the 10-gold stake: 90 + 20 = 110.
            Assert.Equal(110, Gold);
            Assert.Contains("Blackjack Won=1", Stats);
            Assert.Contains("Blackjack Gold Won=20", Stats);
        }

        [Fact]
        public void NaturalPaysTwoAndAHalfAndWalkingAwayPaysOut()
        {
            Table();
            // An ace (1) and a 10 are a natural, settled at once without the dealer drawing.
            Deal(2, 1, 10);
            Assert.Equal("Blackjack!", table.playerText.text);
            Assert.Equal(0, table.dealerList.childCount);
            Assert.Equal(90, Gold);

            // Moving to a distance of 6, beyond the interact distance of 5, closes the table
            // within one step.
            player.transform.position = new Vector3(6, 0, 0);
            Engine.Step(0.05f);
            Assert.False(canvas.activeSelf);
            // A natural pays 2.5 times the 10-gold stake: 90 + 25 = 115.
            Assert.Equal(115, Gold);
            Assert.Contains("Blackjack Drawn=1", Stats);
        }

        [Fact]
        public void PushKeepsTheStakeForARefundOnClose()
        {
            Table();
            Deal(1, 10, 10);
            Engine.Run(1f, 0.05f);
            table.PlayerStay();
            Assert.Equal("Push (20)", table.playerText.text);
            // On a push the 5-gold stake stays out until the table closes, which refunds it to
            // 100.
            Assert.Equal(95, Gold);
            table.CloseUI();
            Assert.Equal(100, Gold);
            Assert.Contains("Blackjack Push=1", Stats);
        }

        [Fact]
        public void BustLosesTheStakeAndHitAfterTheRoundDealsNothing()
        {
            Table();
            Deal(4, 10, 10);
            Engine.Run(1f, 0.05f);
            table.hitButton.onClick.Invoke();
            // A 20-gold stake: 10 + 10 + 10 = 30 busts and loses it.
            Assert.Equal("Bust (30)", table.playerText.text);
            Assert.Contains("Blackjack Gold Lost=20", Stats);

            table.hitButton.onClick.Invoke();
            // A hit after the round has ended deals no card and records no second loss.
            Assert.Equal(3, table.playerList.childCount);
            Assert.Single(Stats.FindAll(s => s.StartsWith("Blackjack Lost")));
            table.CloseUI();
            Assert.Equal(80, Gold);
        }

        [Fact]
        public void ClosingMidRoundLeavesNoStaleHitToForfeitTheNextBet()
        {
            Table();
            Deal(2, 10, 10);
            Engine.Run(1f, 0.05f);
            table.CloseUI();
            table.OpenUI();
            table.IncreasePot();
            table.hitButton.onClick.Invoke();
            Engine.Run(1f, 0.05f);
            table.CloseUI();
            // Gold ends at 90: the first round's 10-gold stake is gone and the 5-gold stake from
            // after reopening comes back, so the hit did not forfeit it.
            Assert.Equal(90, Gold);
        }
    }
}
