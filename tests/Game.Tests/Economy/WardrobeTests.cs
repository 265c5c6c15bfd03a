/*
 * Loads the main menu scene to get its CharacterCustomizer, and adds a 50-gold second skin to the
 * first jacket. It buys that skin, switches back to skin 0, and buys again. The expected result is
 * a single charge, with the second call re-equipping the now-unlocked skin.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class WardrobeTests : EconomyTest
    {
        [Fact]
        public void JacketColourIsBoughtOnceThenWornFreely()
        {
            Engine.SceneBuilder = Scenes.Build;
            SceneManager.LoadScene("MainMenu");
            Engine.Step(0.02f);
            CharacterCustomizer customizer = Object.FindObjectOfType<CharacterCustomizer>();
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            MakeWorld(50, C(gold, 80));
            Cosmetic jacket = DataBase_Manager.CosmeticDataBase.cosmetics[CosmeticType.Jackets].cosmetics[0];
            // The default skin is kept at index 0, and the paid skin is added at index 1.
            jacket.skins = new[] { jacket.skins[0], new CosmeticSkin { materials = new[] { new Material((Shader)null) }, cost = new[] { C(gold, 50) } } };
            EventHandler.OnCharacterCreationStart();
            ColorButton red = Scenes.Wire(Ui<ColorButton>("Red"));
            red.gameObject.AddComponent<UnityEngine.UI.Button>();
            red.customizer = customizer;
            red.type = CosmeticType.Jackets;
            red.index = 1;

            red.Purchase();
            customizer.SetSkin(CosmeticType.Jackets, 0);
            red.Purchase();

            // 80 − 50 = 30 shows that the second Purchase did not charge again.
            Assert.Equal(30, Amount(gold));
            Assert.True(jacket.skins[1].unlocked);
            Assert.Equal(1, customizer.clothing.equippedCosmetics[(int)CosmeticType.Jackets].skin);
        }
    }
}
