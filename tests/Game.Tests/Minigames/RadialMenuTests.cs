using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>A click on a radial menu is kept from the world (issue 8, MouseBasedScheme.clickedOnUI).</summary>
    public class RadialMenuTests : MinigameTest
    {
        [Fact]
        public void AClickThatClosesARadialMenuDoesNotWalkThePlayerTowardsTheCursor()
        {
            InputActionAsset actions = ScriptableObject.CreateInstance<InputActionAsset>();
            actions.AddActionMap("Player_Click").AddAction("Move", InputActionType.Value);
            Player player = MakePlayer(Vector3.zero, actions, "Player_Click");
            InputAction move = Bind(player, "Player_Click/Move", player.OnPointClickMove);
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            Cursor_Manager.Instance.enabled = false;
            Cursor_Manager.Instance.dir = Vector3.right;
            Radial_PaintMenu menu = new GameObject("Paint Menu").AddComponent<Radial_PaintMenu>();
            Button back = Ui<Button>("Back", menu.transform);
            back.onClick.AddListener(menu.CloseMenu);

            move.Raise(Vector2.one);
            Assert.Equal(Vector3.right, PlayerInfo.moveDir);
            move.Raise(Vector2.zero);

            menu.OpenMenu();
            back.onClick.Invoke();
            move.Raise(Vector2.one);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, PlayerInfo.moveDir);
            Cursor_Manager.clickedOnUI = false;
        }
    }
}
