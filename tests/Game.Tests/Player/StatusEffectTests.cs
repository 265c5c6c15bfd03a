/*
 * Equips a shield whose status effect slows and heals the player. The test then follows that
 * effect through the movement multiplier, HP and the HUD slot until the effect runs out.
 */
using Flow.StatusEffects;
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class StatusEffectTests : EngineTest
    {
        [Fact]
        public void AShieldsStatusEffectSlowsAndHealsForItsTimeWithASlotInTheHud()
        {
            StatusEffectSlots hud = null;
            PlayerRig rig = new PlayerRig(p =>
            {
                PlayerRig.StartItems(p, PlayerRig.Sword(), PlayerRig.Profile<Shield>("Buckler", ActivationType.Secondary, setup: s =>
                {
                    EngineTest.Set(s, "statusEffectName", "Guard");
                    EngineTest.Set(s, "effects", new IEffectDescriptor[]
                    {
                        new MovementSpeedEffectDescriptor { Modifier = -30, Duration = 1f },
                        new HealthOverTimeEffectDescriptor { HealthPointsPerStep = 5f, Step = 1f, Duration = 2f }
                    });
                }));
                p.GetComponent<Health>().HP = 50f;
                p.hunger = 50f;
                hud = new GameObject("Effects").AddComponent<StatusEffectSlots>();
                // The slot prefab is wired with EffectStatsGroup and EffectStat so that each slot
                // can build the popup read below.
                hud.slotPrefab = PlayerRig.Wire(PlayerRig.Prefab<StatusEffectSlot>("Slot", true), typeof(EffectStatsGroup), typeof(EffectStat));
            });
            PlayerRig.Run(0.1f);
            // Item2 selects the second start item, the Buckler, and its effects start at once.
            rig.Press("Item2");
            PlayerRig.Run(0.1f);
            // A Modifier of -30 shows up as a multiplier of 0.7.
            Assert.Equal(0.7f, PlayerInfo.movementSpeedMultiplier, 3);
            StatusEffectSlot slot = hud.GetComponentInChildren<StatusEffectSlot>();
            Transform popup = slot.GetComponentInChildren<EffectStatsGroup>(true).transform;
            Assert.Equal("Guard", popup.Find("titleText0").GetComponent<TMPro.TextMeshProUGUI>().text);
            // The popup has one list entry per descriptor, so two.
            Assert.Equal(2, popup.Find("listParent0").childCount);

            PlayerRig.Run(1.1f);
            Assert.Equal(1f, PlayerInfo.movementSpeedMultiplier);
            // Once the 1 s slow ends the multiplier is back to 1, and one 1 s heal step has added
            // 5 to the starting 50 HP.
            Assert.Equal(55f, rig.Player.health.HP);
            PlayerRig.Run(1.1f);
            // The second heal step may or may not land right at the 2 s end, hence the range. The
            // slot leaves the HUD once the effect is over.
            Assert.InRange(rig.Player.health.HP, 55f, 60f);
            Assert.Null(hud.GetComponentInChildren<StatusEffectSlot>());
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }
    }
}
