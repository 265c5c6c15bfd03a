/*
 * Loads the main menu scene, gives the customizer its own cosmetic lists, and checks how race,
 * gender and preview calls change the stored style and skin indices and the meshes and materials
 * each slot shows. Styles writes into the shared cosmetic database, so it runs after the scene is
 * loaded and before the customizer calls that read it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class CustomizerTests : EconomyTest
    {
        /// <summary>The styles of one cosmetic type, each with its own mesh and three skins of their own material.</summary>
        private static Cosmetic[] Styles(CosmeticType type, int count)
        {
            Cosmetic[] styles = new Cosmetic[count];
            for (int i = 0; i < count; i++)
            {
                styles[i] = ScriptableObject.CreateInstance<Cosmetic>();
                styles[i].name = type + " " + i;
                // One mesh per style, named after the style, so a slot's mesh can be matched to
                // the style that set it.
                Set(styles[i], "bodyTypeVariants", new[] { new Mesh { name = styles[i].name } });
                styles[i].skins = new CosmeticSkin[3];
                for (int s = 0; s < 3; s++)
                {
                    styles[i].skins[s] = new CosmeticSkin { unlocked = true, materials = new[] { new Material((Shader)null) }, cost = new Cost[0] };
                }
            }
            // Replaces the database's list for this type, so the customizer's lookups find these
            // styles.
            DataBase_Manager.CosmeticDataBase.cosmetics[type].cosmetics = styles;
            return styles;
        }

        [Fact]
        public void GenderAndRaceSwapsKeepTheToneAndAHairPreviewIsUndoneWithTheEyebrowsColour()
        {
            Engine.SceneBuilder = Scenes.Build;
            SceneManager.LoadScene("MainMenu");
            Engine.Step(0.02f);
            CharacterCustomizer customizer = Object.FindObjectOfType<CharacterCustomizer>();
            EventHandler.OnCharacterCreationStart();
            PlayerClothing clothing = customizer.clothing;
            // Each slot gets its own static filter and renderer, which the asserts below read
            // back.
            foreach (CosmeticMeshHolder slot in clothing.cosmeticSlots)
            {
                GameObject part = new GameObject("Part");
                slot.staticMeshFilter = part.AddComponent<MeshFilter>();
                slot.staticMeshRend = part.AddComponent<MeshRenderer>();
            }
            Cosmetic[] hair = Styles(CosmeticType.Hair, 4), heads = Styles(CosmeticType.Head, 2), brows = Styles(CosmeticType.Eyebrows, 2);
            // One body type, so meshes are looked up for body type 0.
            Styles(CosmeticType.BodyType, 1);
            MeshRenderer hairRend = clothing.cosmeticSlots[(int)CosmeticType.Hair].staticMeshRend;

            customizer.SetRace(2);
            customizer.SwapGender(1);

            // Each pair is a style index and a skin index. Race 2 puts skin 2 on every part, and
            // the styles land on head 1, eyebrows 1 and hair 3.
            Assert.Equal((1, 2), clothing.head);
            Assert.Equal((1, 2), clothing.eyebrows);
            Assert.Equal((3, 2), clothing.hair);
            Assert.Equal(2, clothing.body.skin);
            Assert.Same(heads[1].GetMeshForBodyType(0), clothing.cosmeticSlots[(int)CosmeticType.Head].staticMeshFilter.sharedMesh);
            Assert.Equal(brows[1].skins[2].materials, clothing.cosmeticSlots[(int)CosmeticType.Eyebrows].staticMeshRend.sharedMaterials);
            Assert.Equal(hair[3].skins[2].materials, hairRend.sharedMaterials);

            // A preview swaps the hair materials on show but keeps the stored hair skin at 2,
            // which is what the reset brings back.
            customizer.PreviewHairColour(0);
            Assert.Equal(hair[3].skins[0].materials, hairRend.sharedMaterials);
            Assert.Equal(2, clothing.hair.skin);
            customizer.ResetHairColour();
            Assert.Equal(hair[3].skins[2].materials, hairRend.sharedMaterials);

            // The eyebrows move to skin 1 first, so the check below shows that undoing a hair
            // preview leaves the eyebrows as they were set.
            clothing.SetSkin(CosmeticType.Eyebrows, 1);
            customizer.PreviewSkin(CosmeticType.Hair, 0);
            customizer.ResetSkin(CosmeticType.Hair);
            Assert.Equal(hair[3].skins[2].materials, hairRend.sharedMaterials);
            Assert.Equal(brows[1].skins[1].materials, clothing.cosmeticSlots[(int)CosmeticType.Eyebrows].staticMeshRend.sharedMaterials);
            NoExceptions();
        }
    }
}
