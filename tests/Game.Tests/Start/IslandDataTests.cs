/*
 * Checks values the island's systems compute from game data: the map's scroll against the player's
 * position, a refinery turning clay into glass, the stats counted for blackjack and damage, the
 * sky's fill light and wind, hunger costs, and the ground check. Resource loads a
 * Scriptable_Resource from BuildParts by name, Stat reads one stat by tag, Drop spawns a
 * resource's pickup at the player's feet with a set quantity, and Part adds an empty child
 * carrying one component. The refinery and blackjack tests assemble their machine by hand inside
 * Engine.Build and wire every UI part it reads. They then drive it through its public methods in
 * the order a player would.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The values the island's jobs read from the host's data and builders: the map's layout, the refinery's resources, the stats, the sky's day and the player's prefab.</summary>
    public class IslandDataTests : IslandTest
    {
        /// <summary>
        /// Resources.Load returns null for a missing asset, so a misspelt name shows up later as a
        /// null reference or a failed Same check.
        /// </summary>
        private static Scriptable_Resource Resource(string name) => Resources.Load<Scriptable_Resource>("BuildParts/" + name);

        /// <summary>
        /// The list is filtered by the same tag, and Single requires exactly one entry whose
        /// statTag matches, so a missing or duplicated stat fails the test.
        /// </summary>
        private static int Stat(string tag) => StatsManager._instance.SortedStatsList(tag).Single(s => s.statTag == tag).statAmount;

        /// <summary>A pile of the resource (its asset's pickup) at the player's feet, holding the given amount.</summary>
        private static void Drop(string name, int amount)
        {
            // ItemQuantity is overwritten after spawning, so the pile holds the given amount
            // instead of the prefab's; callers then run two seconds of frames before using the
            // machine.
            Object.Instantiate(Resource(name).spawnPrefab, Player.Instance.transform.position, Quaternion.identity).GetComponent<Item_Pickup>().ItemQuantity = amount;
        }

        private static T Part<T>(string name, Transform parent) where T : Component
        {
            // The parent is set with worldPositionStays false, so the new object keeps an identity
            // local transform under the parent.
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        [Fact]
        public void TheOpenMapFollowsThePlayerNorthAndSouth()
        {
            Play();
            Program.Run(1f);
            Program.Press("Map");
            RectTransform image = CheddarMapUIManager.Instance.MapRawImage;
            // The image's anchored y must equal minus the player's z times 0.004 times 1024, to
            // one decimal place: at z = 50 that is -204.8.
            Assert.Equal(-Player.Instance.transform.position.z * 0.004f * 1024f, image.anchoredPosition.y, 1);

            float before = image.anchoredPosition.y;
            // After a second of walking the image must have dropped by more than 5 and still match
            // the same formula within 2, so the map keeps following the player after it is opened.
            Program.Walk(1f);
            Assert.True(image.anchoredPosition.y < before - 5f);
            Assert.InRange(image.anchoredPosition.y + Player.Instance.transform.position.z * 0.004f * 1024f, -2f, 2f);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ARefineryTurnsTheChosenClayIntoGlassBurningCoal()
        {
            Play();
            Drop("Clay", 10);
            Drop("Coal", 10);
            Program.Run(2f);
            RefineryController refinery = null;
            // The refinery gets two fuels, coal and wood, each with its own toggle and an empty
            // toggle group, one input slot accepting clay or wheat, one output slot, and a
            // resource button prefab; lit objects and animators are set to empty arrays, so they
            // are assigned but hold nothing.
            Engine.Build(() =>
            {
                refinery = Scenes.Wire(new GameObject("Refinery").AddComponent<RefineryController>());
                refinery.transform.position = Player.Instance.transform.position;
                refinery.fuelType = PowerSource.Gasoline;
                refinery.fuels = new[] { "Coal", "Wood" }.Select(n =>
                {
                    Toggle_Elements toggle = Part<Image>(n + " Toggle", refinery.transform).gameObject.AddComponent<Toggle_Elements>();
                    toggle.toggleGroup = new Toggle_Elements[0];
                    return new Fuel { fuelType = Resource(n), toggle = toggle, imageFill = Part<Image>("Fill", toggle.transform), icon = Part<Image>("Icon", toggle.transform), text = Part<TextMeshProUGUI>("Text", toggle.transform) };
                }).ToArray();
                refinery.inputs = new[] { new Fuel { fuelTypes = new[] { Resource("Clay"), Resource("Wheat") }, imageFill = Part<Image>("Fill", refinery.transform), icon = Part<Image>("Icon", refinery.transform), text = Part<TextMeshProUGUI>("Text", refinery.transform) } };
                refinery.outputs = new[] { new Output { icon = Part<Image>("Out Icon", refinery.transform), text = Part<TextMeshProUGUI>("Out Text", refinery.transform), hoverEffect = new GameObject("Hover"), outline = Part<Image>("Outline", refinery.transform) } };
                refinery.litObjects = new GameObject[0];
                refinery.anims = new Animator[0];
                ResourceButton button = Part<ResourceButton>("Resource Button", refinery.transform);
                button.icon = Part<Image>("Icon", button.transform);
                button.amount = Part<TextMeshProUGUI>("Amount", button.transform);
                button.border = Part<Image>("Border", button.transform);
                refinery.resourceButtonPrefab = button;
            });
            Program.Run(0.1f);
            refinery.OpenUI();

            // AddResource(0) is called once before the first button in the slide-out grid is
            // clicked and once after it; after the click, the output must be glass.
            refinery.AddResource(0);
            refinery.slideOutGridParent.GetChild(0).GetComponent<ResourceButton>().Click();
            Assert.Same(Resource("Glass"), refinery.outputs[0].resource);
            refinery.AddResource(0);
            // One fuel is added, fuel 0 (coal) is chosen, the refinery is turned on, and six
            // seconds of frames run.
            refinery.AddFuel(0);
            refinery.SetFuelType(0);
            refinery.ToggleOn();
            Program.Run(6f);

            // By then the refinery must be out, the clay input empty and coal left at 9; glass is
            // allowed to be 5 or 6 instead of one exact count.
            Assert.False(refinery.lit);
            Assert.Equal(0, refinery.inputs[0].amount);
            Assert.Equal(9, refinery.fuels[0].amount);
            int glass = refinery.outputs[0].curAmount;
            Assert.InRange(glass, 5, 6);
            // Taking the output must put the same amount into the player's resources and into the
            // Resource: Glass stat.
            refinery.TakeOutput(0);
            Assert.Equal(glass, Player_ResourceManager.Instance.GetResourceAmount(Resource("Glass")));
            Assert.Equal(glass, Stat("Resource: Glass"));
            // The wheat, flour and bread chain is checked on the assets' refinesTo links alone.
            Assert.Same(Resource("Bread"), Resource("Flour").refinesTo);
            Assert.Same(Resource("Flour"), Resource("Wheat").refinesTo);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ALostHandOfBlackjackAndABeeStingAreCounted()
        {
            Play();
            Drop("GoldCoins", 100);
            Program.Run(2f);
            BlackjackController table = null;
            // The table gets a one-card deck holding a ten of hearts, and its private fields are
            // set through Set; the three saying fields share one array, and the sprite arrays hold
            // empty slots.
            Engine.Build(() =>
            {
                table = Scenes.Wire(new GameObject("Blackjack Table").AddComponent<BlackjackController>());
                table.transform.position = Player.Instance.transform.position;
                table.interactDistance = 5f;
                GameObject card = new GameObject("Card");
                PlayingCardUI face = card.AddComponent<PlayingCardUI>();
                face.cardGraphics = new Sprite[1];
                face.cardImage = face.numberImage = face.suitImage = Part<Image>("Face", card.transform);
                Set(table, "cardPrefab", card);
                Set(table, "currency", Resource("GoldCoins"));
                Set(table, "pot", new Fuel { text = Part<TextMeshProUGUI>("Pot", table.transform), icon = Part<Image>("Pot Icon", table.transform) });
                Set(table, "winnings", new Output { text = Part<TextMeshProUGUI>("Winnings", table.transform), icon = Part<Image>("Winnings Icon", table.transform), outline = Part<Image>("Outline", table.transform), hoverEffect = new GameObject("Hover") });
                Set(table, "cardDeck", new List<PlayingCard> { new PlayingCard { number = 10, suit = CardSuit.Heart } });
                Set(table, "numberSprites", new Sprite[13]);
                table.suitSprites = new Sprite[4];
                table.jacksBlackjackSayings = table.jacksLoseSaying = table.jacksWinSayings = new[] { "Jack" };
                table.textColor = new Color32[3];
                table.enableOnPlay = new GameObject[0];
            });
            table.OpenUI();
            // Two pot increases and a lost hand must cost 10 gold, leaving 90 of the 100 that were
            // dropped.
            table.IncreasePot();
            table.IncreasePot();
            table.StartGame();
            Program.Run(1f);
            table.CloseUI();

            // The bee hitbox deals 10 damage with a pure stab ratio; after 0.2 seconds of frames,
            // both Hit Damage and Bee Damage must read 10.
            Hitbox sting = HitboxOnPlayer("Bee");
            sting.OnEnter.DMG = 10f;
            sting.OnEnter.dmgSource = "Bee";
            sting.OnEnter.ratios = new DamageRatios { stab = 1f };
            Program.Run(0.2f);

            // The Resource: GoldCoins stat must stay at 100 while only 90 coins remain.
            Assert.Equal((1, 1, 10), (Stat("Blackjack Games"), Stat("Blackjack Lost"), Stat("Blackjack Gold Lost")));
            Assert.Equal(90, Player_ResourceManager.Instance.GetResourceAmount(Resource("GoldCoins")));
            Assert.Equal((10, 10), (Stat("Hit Damage"), Stat("Bee Damage")));
            Assert.Equal(100, Stat("Resource: GoldCoins"));
            // The stats under the resource prefix must carry the same tags, in the same order, as
            // the player's resource list.
            Assert.Equal(Player_ResourceManager.Instance.resources.Select(c => "Resource: " + c.resource.itemName), StatsManager._instance.SortedStatsList(StatsManager._instance.ResourcePrefix).Select(s => s.statTag));
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheFillLightFollowsTheHourAndTheWindIsRolledEachDayInItsWindow()
        {
            Play();
            TOD_Sky sky = Object.FindObjectOfType<TOD_Sky>();
            Light fill = sky.GetComponentInChildren<Sky_FillLight>().GetComponent<Light>();
            WindZone wind = sky.GetComponent<DayCycle_EventsController>().windZone;
            // The fill light is sampled at hour 2 and again at hour 12, after half a second each;
            // noon must be more than 0.3 brighter, night bluer than red, and noon redder than
            // blue.
            sky.Cycle.Hour = 2f;
            Program.Run(0.5f);
            (float level, Color color) night = (fill.intensity, fill.color);
            sky.Cycle.Hour = 12f;
            Program.Run(0.5f);
            Assert.True(fill.intensity > night.level + 0.3f);
            Assert.True(night.color.b > night.color.r && fill.color.r > fill.color.b);

            List<float> days = new List<float>();
            // Twelve days are sampled: the wind is recorded at 10.5 hours, and after running from
            // 16.99 hours for 1.5 seconds it must be back at 0.15. Both 0.3 and 0.15 must appear
            // among the twelve samples.
            for (int day = 0; day < 12; day++)
            {
                sky.Cycle.Hour = 10.5f;
                Program.Run(0.2f);
                days.Add(wind.windMain);
                sky.Cycle.Hour = 16.99f;
                Program.Run(1.5f);
                Assert.Equal(0.15f, wind.windMain);
            }
            Assert.Contains(0.3f, days);
            Assert.Contains(0.15f, days);
            Assert.Equal("", errors);
        }

        [Fact]
        public void RollingAndAttackingUseHungerAndTheTerrainCheckFindsGroundLaidAfterThePlayerStarted()
        {
            Play();
            Player player = Player.Instance;
            float hunger = player.hunger;
            // A roll must cost one hunger, checked to two decimals; after the axe is equipped in
            // slot 0 and selected, an attack must enter the Attack state and cost one more.
            Program.Press("Roll");
            Assert.Equal(hunger - 1f, player.hunger, 2);
            Program.Run(1f);
            player.EquipItem(DataBase_Manager.WeaponDB.GetItemByTrueName("Axe"), false, 0);
            Program.Press("Item1");
            Program.Run(0.2f);
            hunger = player.hunger;
            Program.Press("Attack");
            Assert.Equal(States.Attack, player.currentState.state);
            Assert.Equal(hunger - 1f, player.hunger, 2);
            Program.Run(1.5f);

            // A Terrain is added at height 0.5 after the player already exists; across 180 steps
            // of 1/30 second (six seconds), the player's highest y must be 0.5 to two decimals.
            new GameObject("Terrain").AddComponent<Terrain>().transform.position = new Vector3(0f, 0.5f, 0f);
            float highest = 0f;
            for (int i = 0; i < 180; i++)
            {
                Engine.Step(1f / 30f);
                highest = Mathf.Max(highest, player.transform.position.y);
            }
            Assert.Equal(0.5f, highest, 2);
            Assert.Equal("", errors);
        }
    }
}
