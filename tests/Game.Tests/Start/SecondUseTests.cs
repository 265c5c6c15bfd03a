using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's items and menus at their second use: the hammer's next charge, the rack, the vendor, the popup after a reload, plant-all, the soil, a stale target.</summary>
    public class SecondUseTests : IslandTest
    {
        /// <summary>An enemy one and a half ahead of the player, on the Default layer, weak to every damage type.</summary>
        private static Health Enemy()
        {
            Transform player = Player.Instance.transform;
            GameObject go = new GameObject("Enemy");
            go.transform.position = player.position + Vector3.up + player.forward * 1.5f;
            go.AddComponent<BoxCollider>();
            Health enemy = go.AddComponent<Health>();
            enemy.maxHP = 100;
            enemy.HP = 100;
            enemy.dmgColor = DamageColor.Normal;
            Set(enemy, "weaknesses", System.Enum.GetValues(typeof(DamageType)));
            go.AddComponent<Hurtbox>().health = enemy;
            return enemy;
        }

        [Fact]
        public void TheHammerChargesItsSwingAgainAfterTheFirst()
        {
            Play();
            Program.Run(0.5f);
            Health enemy = Enemy();
            Player.Instance.EquipItem(Resources.Load<ItemProfile>("Items/Hammer"), false, 0);
            Program.Press("Item1");
            for (int hp = 70; hp >= 40; hp -= 30)
            {
                Program.Action("Attack").Raise(1f);
                Program.Run(1.5f);
                Program.Action("Attack").Raise(0f);
                Assert.Equal(hp, enemy.HP);
                Program.Run(1f);
                Assert.Equal(States.Grounded, PlayerInfo.playerState);
            }
            Assert.Equal("", errors);
        }
    }
}
