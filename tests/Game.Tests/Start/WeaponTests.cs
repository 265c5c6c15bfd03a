/*
 * Checks that swinging the axe, pickaxe and sword through player input damages a built target by
 * the expected amount, and for the axe and sword tests that the player's own HP is unchanged.
 * Target builds a Health with a box collider and a Hurtbox in front of the player, optionally as a
 * mineable node; Swing equips a weapon from the database, draws it and attacks once. Each test
 * calls Play() first, since Target reads Player.Instance.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's weapons hit: the axe chops, the pickaxe mines, the sword hurts an enemy.</summary>
    public class WeaponTests : IslandTest
    {
        /// <summary>A target a step in front of the player, on the Default layer, weak to the given damage type.</summary>
        private static Health Target(string name, DamageType weakness, bool strict, bool node = false)
        {
            Health target = null;
            Transform player = Player.Instance.transform;
            Engine.Build(() =>
            {
                GameObject go = new GameObject(name);
                // One and a half metres along the player's facing and a metre up, so a single
                // swing reaches it.
                go.transform.position = player.position + Vector3.up + player.forward * 1.5f;
                go.AddComponent<BoxCollider>();
                target = go.AddComponent<Health>();
                target.maxHP = 100;
                target.HP = 100;
                target.dmgColor = DamageColor.Normal;
                // A single weakness is set by name; the rock test expects a strict target to
                // ignore other damage types.
                Set(target, "weaknesses", new[] { weakness });
                target.strictWeakness = strict;
                // The Hurtbox points at this Health, which is where the test reads the damage.
                go.AddComponent<Hurtbox>().health = target;
                if (node)
                {
                    // Node mode adds a MineableResource whose hit collider is the same box
                    // collider, with a new respawn checker.
                    MineableResource resource = go.AddComponent<MineableResource>();
                    Set(resource, "hitColliders", new Collider[] { go.GetComponent<BoxCollider>() });
                    Set(resource, "respawnChecker", new ResourceObstructionChecker());
                }
            });
            return target;
        }

        /// <summary>The weapon of that name from the weapons database, equipped in the first slot, drawn and swung once.</summary>
        private static void Swing(string weapon)
        {
            // Equipped into slot 0, then Item1 draws it; 0.2 seconds pass before Attack, and 1.5
            // seconds let the swing finish.
            Player.Instance.EquipItem(DataBase_Manager.WeaponDB.GetItemByTrueName(weapon), false, 0);
            Program.Press("Item1");
            Program.Run(0.2f);
            Program.Press("Attack");
            Program.Run(1.5f);
        }

        [Fact]
        public void TheAxeChopsATree()
        {
            Play();
            Health tree = Target("Tree", DamageType.Chop, true, true), player = Player.Instance.GetComponent<Health>();
            float hp = player.HP;
            Swing("Axe");
            // A single chop takes the tree from 100 to 90.
            Assert.Equal(90, tree.HP);
            Assert.Equal(hp, player.HP);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ThePickaxeMinesARockThatTheAxeCannot()
        {
            Play();
            Health rock = Target("Rock", DamageType.Dig, true, true);
            Swing("Axe");
            // The axe leaves the strict Dig-weak rock at 100, and the pickaxe then takes it to 90.
            Assert.Equal(100, rock.HP);
            Swing("Pickaxe");
            Assert.Equal(90, rock.HP);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheSwordHurtsAnEnemy()
        {
            Play();
            Health enemy = Target("Enemy", DamageType.Slash, false), player = Player.Instance.GetComponent<Health>();
            float hp = player.HP;
            Swing("Sword");
            // The sword takes the non-strict, Slash-weak enemy from 100 to 80.
            Assert.Equal(80, enemy.HP);
            Assert.Equal(hp, player.HP);
            Assert.Equal("", errors);
        }
    }
}
