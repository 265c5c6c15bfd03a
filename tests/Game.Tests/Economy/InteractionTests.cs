/*
 * Checks the player's interaction flow with a chest. The interval checks highlight what is near,
 * the Interact action opens the chest's radial menu, and walking away closes it again. A second
 * test checks that destroying an unrelated interactable leaves the current interaction and its
 * open menu alone.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class InteractionTests : EconomyTest
    {
        /// <summary>What Player.Update raises every interactionDelay.</summary>
        private void PlayerChecks()
        {
            EventHandler.OnAutoInteractionCheck(player.transform);
            EventHandler.OnHighLight();
        }

        [Fact]
        public void FacingNearObjectHighlightsItAndInteractOpensItsMenu()
        {
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            InteractableObject chest = null;
            RadialMenu_Base menu = null;
            // Counts how many times the chest's begin events fire.
            int begun = 0;
            Engine.Build(() =>
            {
                GameObject menuGo = new GameObject("PaintMenu");
                menu = menuGo.AddComponent<Radial_PaintMenu>();
                Set(menu, "menuType", RadialMenuType.Paint);
                GameObject go = new GameObject("Chest");
                // Two units in front of a player at the origin, well inside the interact distance
                // of 5 set below.
                go.transform.position = new Vector3(0, 0, 2);
                go.AddComponent<MeshRenderer>();
                chest = go.AddComponent<InteractableObject>();
                chest.highlightOverride = go.AddComponent<HighlightPlus.HighlightEffect>();
                chest.requestedMenu = RadialMenuType.Paint;
                Set(chest, "_interactDistance", 5);
                chest.beginEvents.AddListener(() => begun++);
            });
            InputAction interact = new InputAction("Interact", InputActionType.Button);
            interact.started += player.OnInteract;
            interact.Enable();

            // Lets the built objects run their start-up frames before the checks are raised by
            // hand.
            Engine.Run(0.1f);
            PlayerChecks();
            Assert.True(chest.highlightOverride.highlighted);
            // Interact fires the begin events once, makes the chest the current interaction and
            // shows the menu at the chest's position.
            interact.Raise(1f);

            Assert.Equal(1, begun);
            Assert.Same(chest, InteractionManager.currentInteraction);
            Assert.True(menu.gameObject.activeSelf);
            Assert.Equal(chest.transform.position, menu.transform.position);

            // Twelve units away, past the distance of 5, so the next checks end the interaction
            // and hide the menu.
            player.transform.position = new Vector3(0, 0, -10);
            PlayerChecks();
            Assert.Null(InteractionManager.currentInteraction);
            Assert.False(menu.gameObject.activeSelf);
            NoExceptions();
        }
    
        [Fact]
        public void DestroyingAnotherInteractableKeepsTheOpenMenu()
        {
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            RadialMenu_Base menu = null;
            InteractableObject chest = null;
            GameObject pickup = null;
            Engine.Build(() =>
            {
                menu = new GameObject("PaintMenu").AddComponent<Radial_PaintMenu>();
                Set(menu, "menuType", RadialMenuType.Paint);
                chest = new GameObject("Chest").AddComponent<InteractableObject>();
                chest.requestedMenu = RadialMenuType.Paint;
                pickup = new GameObject("Pickup");
                pickup.AddComponent<InteractableObject>();
            });
            // The chest is opened directly, so no distance or highlight check is involved.
            chest.BeginInteraction();

            Object.Destroy(pickup);
            // Unity destroys an object at the end of the frame, so one step is needed before the
            // asserts.
            Engine.Step(0.02f);

            Assert.Same(chest, InteractionManager.currentInteraction);
            Assert.True(menu.gameObject.activeSelf);
        }
    }
}
