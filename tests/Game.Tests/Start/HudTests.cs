using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's HUD and main camera, driven as a player would from `play`'s island.</summary>
    public class HudTests : IslandTest
    {
        [Fact]
        public void AFallShowsItsDamageNumberOverThePlayerOnTheScreenSizedCanvas()
        {
            Play();
            PlayerInfo.motor.SetPositionAndRotation(Player.Instance.transform.position + Vector3.up * 12f, Quaternion.identity);
            Program.Run(2f);

            Assert.True(Player.Instance.health.HP < 100f);
            UI_DamageNumberDisplay number = UI_HitDamageDisplay.Instance.GetComponentInChildren<UI_DamageNumberDisplay>();
            Assert.Equal("-" + (100f - Player.Instance.health.HP), number.GetComponentInChildren<TextMeshProUGUI>().text);
            Vector3 seen = Camera.main.WorldToViewportPoint(Player.Instance.transform.position);
            Assert.Equal(new Vector2(seen.x * Screen.width - Screen.width / 2f, seen.y * Screen.height - Screen.height / 2f), number.thisObjRec.anchoredPosition);
            Assert.Equal("", errors);
        }
    }
}
