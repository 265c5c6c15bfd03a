/*
 * Each test starts the island with Play, builds what the item needs in front of the player (an
 * enemy, a pond or a farm plot), then equips the item with Take. Take goes the way a player would:
 * it interacts with a relic, drags the popup's slot onto the hotbar and presses that slot's key.
 * Input is then driven through named actions, with Program.Run advancing by seconds and
 * Engine.Step by single frames. Every test checks the outcome in health, resources, player state
 * or stats, and ends by asserting that errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minigame;
using Minigame.Fishing;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's items of each kind: the bow shoots, the hammer charges and slams, the shield guards, the can waters, the rod fishes.</summary>
    public class ItemKindsTests : IslandTest
    {
        /// <summary>
        /// The item found on the island (a relic before the player), unlocked through the popup it opens and dragged onto the
        /// first free hotbar slot, whose key then takes it in hand.
        /// </summary>
        private static T Take<T>(string item) where T : Equipable
        {
            Transform player = Player.Instance.transform;
            GameObject relic = new GameObject(item + " Relic");
            // Half a unit along the player's facing, so the relic sits right in front of the
            // player when Interact is pressed.
            relic.transform.position = player.position + player.forward * 0.5f;
            relic.AddComponent<MeshRenderer>();
            relic.AddComponent<HighlightPlus.HighlightEffect>();
            InteractableObject interactable = relic.AddComponent<InteractableObject>();
            interactable.requestedMenu = RadialMenuType.ItemPopup;
            DiscoverItem found = relic.AddComponent<DiscoverItem>();
            found.thisItem = Resources.Load<ItemProfile>("Items/" + item);
            found.destroyOnPickup = true;
            // Wires the interactable's begin event to the relic's Selectitem, which is how the
            // interaction reaches the item; the requested menu type set above chooses the item
            // popup.
            interactable.beginEvents.AddListener(found.Selectitem);
            // Lets 0.3 s of play pass before Interact, the same wait ItemPopupTests.Open uses.
            Program.Run(0.3f);
            Program.Press("Interact");
            // Goes from the opened popup straight to the drag without clicking any popup button;
            // DragOntoHotbar returns the hotbar slot that received the item.
            ItemSlot free = ItemPopupTests.DragOntoHotbar((ItemPopupMenu)RadialMenu_Base.radialMenus[RadialMenuType.ItemPopup]);
            // The slot's index picks both the key and the player's item entry: index 0 maps to key
            // Item1 and to items[0].
            int slot = Array.IndexOf(Object.FindObjectOfType<Hotbar>().itemSlots, free);
            Program.Press("Item" + (slot + 1));
            // The cast throws InvalidCastException if the object in hand is not a T, so a
            // mismatched item name fails here.
            return (T)Player.Instance.items[slot].worldItem;
        }

        /// <summary>An enemy at that distance in front of the player, on the Default layer, weak to every damage type.</summary>
        internal static Health Enemy(float distance)
        {
            Transform player = Player.Instance.transform;
            GameObject go = new GameObject("Enemy");
            // One unit above the player's position and distance units along its facing, so
            // Enemy(1.5f) stands 1.5 units ahead.
            go.transform.position = player.position + Vector3.up + player.forward * distance;
            go.AddComponent<BoxCollider>();
            Health enemy = go.AddComponent<Health>();
            // Full health at 100 is the baseline the item tests subtract from; for example, the
            // hammer's charged hit leaves 70.
            enemy.maxHP = 100;
            enemy.HP = 100;
            enemy.dmgColor = DamageColor.Normal;
            // Set writes the non-public weaknesses field by name with the array returned by
            // Enum.GetValues.
            Set(enemy, "weaknesses", Enum.GetValues(typeof(DamageType)));
            // Links the hurtbox to this Health, whose HP the tests then read.
            go.AddComponent<Hurtbox>().health = enemy;
            return enemy;
        }

        /// <summary>A pond at that spot: water on the Water layer whose one catch has a single good crit half a second after the hook, paying a raw fish.</summary>
        private static FishingZone Pond(Vector3 at)
        {
            FishingPattern.FishingCrit crit = new FishingPattern.FishingCrit();
            // The single crit comes 0.5 s after the hook with probability 100, so its cue is
            // certain to appear.
            Set(crit, "time", 0.5f);
            Set(crit, "probability", 100);
            FishingPattern pattern = ScriptableObject.CreateInstance<FishingPattern>();
            Set(pattern, "crits", new[] { crit });
            FishingPatternRewardGroup fish = new FishingPatternRewardGroup();
            Set(fish, "pattern", pattern);
            // The first and second reward tiers both pay the fish resource, so either tier the
            // catch reaches pays a fish.
            fish.Tiers[0].rewards[0] = fish.Tiers[1].rewards[0] = Resources.Load<Scriptable_Resource>("BuildParts/Fish");
            FishingZone zone = null;
            // zone is assigned inside the callback, so the value returned below depends on Build
            // having run the callback before it returns.
            Engine.Build(() =>
            {
                GameObject water = new GameObject("Pond");
                water.layer = LayerMask.NameToLayer("Water");
                water.transform.position = at;
                BoxCollider surface = water.AddComponent<BoxCollider>();
                // A trigger box 4 by 1 by 4 units; the rod test centres it 4 units ahead, the same
                // point it aims the cast at.
                surface.isTrigger = true;
                surface.size = new Vector3(4f, 1f, 4f);
                zone = water.AddComponent<FishingZone>();
                Set(zone, "patternRewards", new List<FishingPatternRewardGroup> { fish });
            });
            return zone;
        }

        [Fact]
        public void TheRodCastIntoAPondHooksAFishOnItsCuesWhoseCatchThePouchAndTheFishStatsCount()
        {
            Play();
            Transform player = Player.Instance.transform;
            Pond(player.position + player.forward * 4f);
            Take<FishingRod>("FishingRod");
            Cursor_Manager.Instance.currentMouse.WarpCursorPosition(Camera.main.WorldToScreenPoint(player.position + player.forward * 4f));
            Program.Run(0.1f);
            Program.Press("Attack");
            // Casting switches the player state to Fishing at once.
            Assert.Equal(States.Fishing, PlayerInfo.playerState);
            Program.Run(1.2f);
            Assert.Equal(MinigameState.Pregame, FishingController.GameState);

            // Remembers the cue already answered, so a cue that stays on screen over several
            // frames draws only one Reel press.
            CritIndicator answered = null;
            // At most 1200 frames of 1/30 s, 40 s of game time, stopping as soon as the minigame
            // reaches an end state.
            for (int i = 0; i < 1200 && !FishingController.InEndState; i++)
            {
                CritIndicator cue = Object.FindObjectOfType<CritIndicator>();
                if (cue != null && cue != answered)
                {
                    answered = cue;
                    Program.Press("Reel");
                }
                Engine.Step(1f / 30f);
            }
            Assert.Equal(MinigameState.Win, FishingController.GameState);
            // One fish in the pouch, paid by the reward tiers set up in Pond.
            Assert.Equal(1, Player_ResourceManager.Instance.GetResourceAmount(Resources.Load<Scriptable_Resource>("BuildParts/Fish")));
            // Exactly these four Fish stats, in this sorted order, stand at 1 after the single
            // catch.
            Assert.Equal(new[] { "Total Fish Caught", "Each Fish Caught", "Fish: Fish", "Resource: Fish" }, StatsManager._instance.SortedStatsList("Fish").Where(s => s.statAmount == 1).Select(s => s.statTag));
            // Three more seconds let the fishing finish and return the player to Grounded.
            Program.Run(3f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheCanWatersTheSoilOfAPlotInFrontUntilItIsEmpty()
        {
            Play();
            Transform player = Player.Instance.transform;
            // The farm prefab 1.5 units ahead, rotated the way the player faces.
            FarmPlot plot = Object.Instantiate(Resources.Load<GameObject>("Constructs/Farm"), player.position + player.forward * 1.5f, player.rotation).GetComponent<FarmPlot>();
            WateringCan can = Take<WateringCan>("WateringCan");
            // The plot starts unwatered: its watered time is earlier than now.
            Assert.True(plot.WateredTime < TimeData.currentTime);
            // Five presses, each using one unit of water, take the can through 4, 3, 2, 1, 0, so
            // it starts with 5; each press waits 1.2 s for the watering to end.
            for (int water = 4; water >= 0; water--)
            {
                Program.Press("Attack");
                Program.Run(1.2f);
                Assert.Equal(water, can.currentWater);
            }
            // The plot's watered time matches the current day to 2 decimal places.
            Assert.Equal(TimeData.currentTime.timeInDays, plot.WateredTime.timeInDays, 2);
            // A sixth press with an empty can leaves the player Grounded and posts the empty-can
            // notification instead.
            Program.Press("Attack");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Contains(InventoryUI.Instance.notificationParent.GetComponentsInChildren<NotificationController>(), n => n.textFull.text == "Watering can is empty");
            Assert.Equal("", errors);
        }

        /// <summary>
        /// The pouch's dark essence count, read fresh on each access; the hammer's special is paid
        /// from it.
        /// </summary>
        private static int Essence => Player_ResourceManager.Instance.GetResourceAmount(Resources.Load<Scriptable_Resource>("BuildParts/DarkEssence"));

        [Fact]
        public void TheHammerChargesItsSwingWhileHeldAndItsPaidSpecialSlamsDownFromAJumpThenCoolsDown()
        {
            Play();
            Health enemy = Enemy(1.5f);
            Weapon hammer = Take<Weapon>("Hammer");
            // Raise(1f) holds Attack down; the swing charges while it is held and lands on
            // release.
            Program.Action("Attack").Raise(1f);
            Program.Run(0.5f);
            Assert.True(hammer.isCharging);
            Assert.Equal(100, enemy.HP);
            Program.Run(1f);
            // Released after 1.5 s of holding, the charged hit takes 30 HP, from 100 to 70.
            Program.Action("Attack").Raise(0f);
            Assert.Equal(70, enemy.HP);
            Program.Run(1f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);

            // With no essence the special is refused: the state stays Grounded and a notification
            // says resources are required.
            Program.Press("Skill0");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Contains(InventoryUI.Instance.notificationParent.GetComponentsInChildren<NotificationController>(), n => n.textFull.text == "Attack Requires Resources");
            // Drops a dark essence pickup on the player; the following second of play collects it,
            // as the count below shows.
            Object.Instantiate(Resources.Load<Scriptable_Resource>("BuildParts/DarkEssence").spawnPrefab, Player.Instance.transform.position, Quaternion.identity);
            Program.Run(1f);
            // The special is used 0.2 s into a jump, while the player is in the air.
            Program.Press("Jump");
            Program.Run(0.2f);
            Program.Press("Skill0");
            // Paying leaves 3 essence; the later special leaves 1, so each one costs 2.
            Assert.Equal(3, Essence);
            Program.Run(0.5f);
            // Half a second on, the hammer holds its air pose and the enemy has not been hit yet.
            Assert.True(hammer.maintainingAirSlamPose);
            Assert.Equal(70, enemy.HP);
            Program.Run(1.5f);
            // The slam takes 40 HP, from 70 to 30, and the player is back on the ground.
            Assert.Equal(30, enemy.HP);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            // Pressed again at once, the special is still cooling down and the state stays
            // Grounded.
            Program.Press("Skill0");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Program.Run(3f);
            // After 3 s the cooldown is over and the special starts from the ground, putting the
            // player in Attack.
            Program.Press("Skill0");
            Assert.Equal(States.Attack, PlayerInfo.playerState);
            Assert.Equal(1, Essence);
            Assert.Equal("", errors);
        }

        /// <summary>The enemy's blow: its claw, a hitbox on the player, out for a moment.</summary>
        private static void Blow(Health enemy)
        {
            Hitbox claw = HitboxOnPlayer("Claw");
            // The owner field names the enemy as the blow's source, and the parry later takes HP
            // from that enemy; 20 slash damage is the blow the shield halves.
            claw.OnEnter = new HitInformation { DMG = 20, owner = enemy.gameObject, ratios = new DamageRatios { slash = 1 } };
            Program.Run(0.1f);
            // Destroyed after 0.1 s, so each call delivers one blow.
            Object.Destroy(claw.gameObject);
        }

        [Fact]
        public void TheShieldShowsItsGuardInTheStatusStripBlocksHalfAFrontalBlowAndATapParriesItBack()
        {
            Play();
            Health enemy = Enemy(1.5f), player = Player.Instance.health;
            Take<Shield>("Shield");
            Program.Run(0.1f);
            // Equipping the shield slows movement to 0.8 of normal.
            Assert.Equal(0.8f, PlayerInfo.movementSpeedMultiplier, 3);
            // The first status slot carries the guard effect; its stats group is searched with
            // inactive objects included.
            StatusEffectSlot slot = Object.FindObjectOfType<StatusEffectSlots>().GetComponentInChildren<StatusEffectSlot>();
            Assert.Equal("Guard", slot.GetComponentInChildren<EffectStatsGroup>(true).transform.Find("titleText").GetComponent<TMPro.TextMeshProUGUI>().text);

            // Holding Secondary raises the block within 0.3 s.
            Program.Action("Secondary").Raise(1f);
            Program.Run(0.3f);
            Assert.Equal(States.Blocking, PlayerInfo.playerState);
            Blow(enemy);
            // While blocking, the 20-point blow costs 10 HP, 100 to 90, and leaves the shield's
            // stability at 30.
            Assert.Equal(90, player.HP);
            Assert.Equal(30, Player.Instance.shield.curStability, 0);
            Program.Action("Secondary").Raise(0f);
            Program.Run(0.1f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);

            // A single tap of Secondary, rather than a hold, starts a parry.
            Program.Press("Secondary");
            Assert.Equal(States.Parry, PlayerInfo.playerState);
            Program.Run(0.1f);
            Blow(enemy);
            Assert.Equal(90, player.HP);
            // The parried blow leaves the player at 90 and costs the enemy 15 HP.
            Assert.Equal(85, enemy.HP);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheTwoHandedBowPutsTheShieldAwayAndShootsAnArrowIntoAnEnemy()
        {
            Play();
            // Six units ahead, beyond the 1.5 units used for the melee tests.
            Health enemy = Enemy(6f);
            Take<Shield>("Shield");
            Assert.NotNull(Player.Instance.shield);
            // Taking the two-handed bow clears both the secondary item and the shield.
            Weapon bow = Take<Weapon>("Bow");
            Assert.Same(bow, PlayerInfo.primaryWeapon);
            Assert.Null(Player.Instance.secondaryItem);
            Assert.Null(Player.Instance.shield);
            Program.Press("Attack");
            Program.Run(1f);
            // The arrow takes 15 HP, and no Projectile is left in the scene a second after the
            // shot.
            Assert.Equal(85, enemy.HP);
            Assert.Empty(Object.FindObjectsOfType<Projectile>());
            Assert.Equal("", errors);
        }
    }
}
