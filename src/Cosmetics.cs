/*
 * Defines a cosmetic item asset that returns a mesh for a body type and a skin for an index. Each
 * CosmeticSkin holds a colour, materials, cost and unlock flags.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Item/Cosmetic")]
public class Cosmetic : ScriptableObject {
    public string cosmeticName = "";
    public bool defaultStyle = true;
    public bool unlocked = true;

    [SerializeField] Mesh[] bodyTypeVariants = new Mesh[1];
    public Mesh GetMeshForBodyType(int bodyType) {
        int i = (int)Mathf.Repeat(bodyType, bodyTypeVariants.Length);
        return bodyTypeVariants[i];
    }


    public CosmeticSkin[] skins = new CosmeticSkin[1];
    public CosmeticSkin GetSkin(ref int skin) {
        // Mathf.Repeat wraps the index into range, so with 3 skins an index of 4 gives 1 and -1
        // gives 2. The wrapped value is written back to the caller through ref.
        skin = (int)Mathf.Repeat(skin, skins.Length);
        return skins[skin];
    }
}

[System.Serializable]
public class CosmeticSkin {
    public bool defaultSkin;
    public bool unlocked;
    public Color color;
    public Material[] materials;
    public Cost[] cost;
}
