using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>A click on a radial menu is kept from the world: the cursor flags a press over the UI.</summary>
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
            EventSystem events = new GameObject("EventSystem").AddComponent<EventSystem>();
            PlayerInput input = player.GetComponent<PlayerInput>();
            input.SwitchCurrentControlScheme(GameInputManager.KEYBOARD_SCHEME);
            Cursor_Manager cursor = Cursor_Manager.Instance;
            // What Player.Start does (this player's own updates are off).
            GameInputManager.playerInput = input;
            Mouse mouse = cursor.realMouse;
            mouse.WarpCursorPosition(new Vector2(400f, 300f));
            Radial_PaintMenu menu = new GameObject("Paint Menu").AddComponent<Radial_PaintMenu>();
            Button back = Ui<Button>("Back", menu.transform);
            // Layer 5 is Unity's built-in UI layer.
            back.gameObject.layer = 5;
            back.onClick.AddListener(menu.CloseMenu);
            menu.OpenMenu();
            Engine.Step(0.02f);

            // The button is under the pointer when the press begins, so the cursor flags the press
            // as over the UI.
            events.objectsUnderPointer.Add(back.gameObject);
            InputState.Change(mouse.leftButton, 1f);
            Engine.Step(0.02f);
            // The click closes the menu while the button is still held; a move during that same
            // press must be ignored.
            back.onClick.Invoke();
            Engine.Step(0.02f);
            cursor.dir = Vector3.right;
            move.Raise(Vector2.one);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, PlayerInfo.moveDir);

            // Once the button is released, the flag clears and the next move goes towards the
            // cursor.
            InputState.Change(mouse.leftButton, 0f);
            Engine.Step(0.02f);
            cursor.dir = Vector3.right;
            move.Raise(Vector2.one);
            Assert.Equal(Vector3.right, PlayerInfo.moveDir);
        }
    }
}
