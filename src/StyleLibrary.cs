/*
 * Asset holding a construct's styles, each with its own skins, plus its materials and blueprint
 * cost. GetStyle and Style.GetSkin look entries up by name and return the first entry for
 * placeholder names.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "Style Library", menuName = "Style Library")]
public class StyleLibrary : SerializedScriptableObject
{
    public string constructName;
    public ConstructGroupType groupType;
    public ConstructType type;

    public Material valid;
    public Material invalid;
    public Material edit;

    public Style[] styles;
    public Cost[] blueprintCost;


    /// <summary>
    /// null, "", " ", "Default" or "Style" return styles[0]. Any other name returns the first style
    /// whose name contains it as a case-sensitive substring, so "Oak" matches "Dark Oak". With no
    /// match, the result is null, or styles[0] when allowNull is false.
    /// </summary>
    public Style GetStyle(string styleName = null, bool allowNull = true)
    {
        if (styleName == null || styleName == "Default" || styleName == "" ||styleName == " " || styleName == "Style")
        {
            return styles[0];
        }
        else
        {
            foreach (Style style in styles)
            {
                if (style.name.Contains(styleName))
                {
                    return style;
                }
            }

            if (allowNull == false)
                return styles[0];
        }
        return null;
    }


}

[System.Serializable]
public class Style
{
    public string name = "Style";
    public StyleColor color;
    [TextArea]
    public string description;
    public Sprite icon;
    public GameObject placementEffect;
    [Stem.SoundID]
    public Stem.ID placementSound;
    [Stem.SoundID]
    public Stem.ID walkSounds;
    [Space]
    public Cost[] cost;
    [Space]
    public Skin[] skins;


    /// <summary>
    /// Skins need an exact name match, unlike styles. A null, empty or "Default" name returns
    /// skins[0], and with no match the result is null, or skins[0] when allowNull is false.
    /// </summary>
    public Skin GetSkin(string skinName = null, bool allowNull = true)
    {
        if (skinName == null || skinName == "Default" || string.IsNullOrEmpty(skinName)) 
        {
            return skins[0];
        }
        else
        {
            foreach (Skin skin in skins)
            {
                if (skin.name == skinName)
                {
                    return skin;
                }
            }

            if (allowNull == false)
                return skins[0];
        }
        return null;
    }
}
[System.Serializable]
public class Skin
{
    public string name = "";
    public string description;
    public PlaceableMesh prefab;
    public PaintColor color;
    public Sprite icon;
    [Space]
    public Cost cost;
    [Space]
    public Mesh[] overrideMeshes = new Mesh[0];
    /// <summary>
    /// When true, the placement ghost is built from overrideMeshes instead of the object's preview
    /// renderers.
    /// </summary>
    public bool overrideDisplayMesh;
}
