/*
 * Drives per-object highlight feedback in three forms: an outline drawn through
 * CheddarHighlightManager, a tinge written to each material's _TingeColor and _TingeValue, and a
 * hit flash that fades that tinge in and then out over coroutine ticks. Setup must run first, from
 * Start or from a caller, because it builds the MaterialPropertyBlock and, if any profile has an
 * Outline effect, the outline data suited to the mesh kind. Highlight and Tinge pick a profile and
 * apply each of its effects in turn, and StopHighlight undoes all three. Trees skip the property
 * block and write to instanced materials instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[DisallowMultipleComponent]
[RequireComponent(typeof(MeshRenderer))]
public class CheddarHighlight : MonoBehaviour
{  
    #region - Inspector Fields -
    /// <summary> Rate of hit flash fade. Determines time before next fade idx or fade value change is calculated. </summary>
    [SerializeField] [Range(0.01f, 10.0f)] float fadeTickRate = 5.0f;
    /// <summary> Whether this component houses tree logic. This logic is used for perf purposes when fact object is a tree. </summary>
    [SerializeField] bool isTree;
    /// <summary> Whether this component houses outline logic for animated meshes. </summary>
    [SerializeField] bool isSkinnedMesh;
    /// <summary> Whether this component houses outline logic for meshes we don't own and may be dynamically changing (like primitives in the main tower). </summary>
    [SerializeField] bool isAnimatedMesh;
    #endregion
    #region - Public Fields -
    /// <summary> The renderers of all the meshes that will be outlined for rigged/non static meshes. Note, all renderes of a parent transform will be outlined. </summary>
    public List<MeshFilter> meshesToOutline = new List<MeshFilter>();
    /// <summary>
    /// Read only when isSkinnedMesh is set; Setup copies it into the outline data.
    /// </summary>
    public SkinnedMeshRenderer skinnedMeshToOutline;
    /// <summary> The renderers of all the meshes whose material's "_TingeColor" property will be modified for tinge/hit feedback. </summary>
    public List<Renderer> renderersToTinge = new List<Renderer>();
    public bool debugSource;
    public bool invertTarget;
    public bool DebugFadeNames;
    #endregion

    #region - Private Fields -
    [SerializeField]
    private List<CheddarHighlightProfile> highlightProfiles = new List<CheddarHighlightProfile>();
    [SerializeField]
    private CheddarHighlightOutlineData currentOutlineData;
    private CheddarHighlightProfile currentProfile;
    /// <summary>
    /// Set by StartFadeIn and cleared when FadeOut reaches zero or StopHighlight runs. While it is
    /// set, Highlight and Tinge still outline but skip tinge and hit effects, so a flash is not
    /// overwritten mid-fade.
    /// </summary>
    private bool isFading;
    /// <summary>
    /// Current tinge strength from 0 to 1, written to _TingeValue and shared by Tinge and both fade
    /// coroutines.
    /// </summary>
    private float fadeVal;
    /// <summary>
    /// Shared by every material slot. Each write is preceded by GetPropertyBlock for that slot, so
    /// the block holds that slot's existing values before one property is changed. It stays null on
    /// trees, and non-tree tinting returns early while it is null.
    /// </summary>
    private MaterialPropertyBlock mpb;
    private Coroutine fadeCoroutine;
    /// <summary>
    /// Per-renderer dither values that SetDither reads; renderers without an entry get no dither
    /// change.
    /// </summary>
    public RendAlphaDict ditherRends = new RendAlphaDict();
    /// <summary>
    /// Scratch list refilled by GetSharedMaterials for each renderer. SetMPBValues indexes into it,
    /// so it must hold the materials of the same renderer being written.
    /// </summary>
    private List<Material> sharedMaterials = new List<Material>();    
    #endregion

    #region - Properties -
    /// <summary>
    /// Updated only when a profile is chosen by index; a tag match leaves it unchanged.
    /// </summary>
    public int curProfileIndex { get; private set; }
    #endregion

    private void Start()
    {

        // Skips setup if a caller has already run it; trees never create the block, so for them
        // this just returns from Setup again.
        if (mpb == null)
            Setup();
    }

    public void Setup()
    {
        // Trees get neither a property block nor outline data; their tinge goes through instanced
        // materials.
        if (isTree)
            return;
       mpb = new MaterialPropertyBlock();
        // Three mesh kinds, each building outline data only when its mesh source is set and some
        // profile has an Outline effect; the first such effect found ends the search.
        if (isSkinnedMesh)
        {
            if (skinnedMeshToOutline != null)
            {
                foreach (CheddarHighlightProfile profile in highlightProfiles)
                {
                    foreach (CheddarHighlightEffect effect in profile.HighlightEffects)
                    {
                        if (effect.HighlightType == CheddarHighlightType.Outline)
                        {
                            currentOutlineData = new CheddarHighlightOutlineData { skinnedRend = skinnedMeshToOutline };
                            return;
                        }
                    }
                }
            }
        }
        else if (isAnimatedMesh)
        {
            if (meshesToOutline.Count > 0)
            {
                foreach (CheddarHighlightProfile profile in highlightProfiles)
                {
                    foreach (CheddarHighlightEffect effect in profile.HighlightEffects)
                    {
                        if (effect.HighlightType == CheddarHighlightType.Outline)
                        {
                            currentOutlineData = new CheddarHighlightOutlineData { animatedMeshFilters = meshesToOutline.ToArray() };
                            return;
                        }
                    }
                }
            }
        }
        else
        {
            if (meshesToOutline.Count > 0)
            {
                foreach (CheddarHighlightProfile profile in highlightProfiles)
                {
                    foreach (CheddarHighlightEffect effect in profile.HighlightEffects)
                    {
                        if (effect.HighlightType == CheddarHighlightType.Outline)
                        {
                            // Static meshes are baked once into a single mesh in this object's
                            // local space, referenced by refTransform.
                            currentOutlineData = new CheddarHighlightOutlineData { refTransform = this.transform };
                            CreateCombinedMesh();
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one CombineInstance per submesh of each filter that has a mesh, skipping filters
    /// without one. The matrix worldToLocal * child localToWorld moves child vertices into this
    /// object's space: a child one unit above this object, with no rotation or scale on either, has
    /// its vertices raised by one. CombineMeshes then merges them into a single mesh.
    /// </summary>
    private void CreateCombinedMesh()
    {
        // 1. Create List<CombineInstance>(meshesToOutline.Count)
        List<CombineInstance> combineList = new List<CombineInstance>(meshesToOutline.Count);

        // 2. Loop through meshesToOutline & Fill combineList. CombineInstance needs a .mesh && a .transform.
        for (int i = 0; i < meshesToOutline.Count; i++)
        {
            if (meshesToOutline[i].sharedMesh)
            { 
                for (int s = 0; s < meshesToOutline[i].sharedMesh.subMeshCount; s++)
                {
                    combineList.Add(
                        new CombineInstance 
                        { 
                            mesh = meshesToOutline[i].sharedMesh, 
                            subMeshIndex = s,
                            transform = transform.worldToLocalMatrix * meshesToOutline[i].transform.localToWorldMatrix 
                        });
                }
            }
        }
        currentOutlineData.outlineMesh = new Mesh();
        currentOutlineData.outlineMesh.CombineMeshes(combineList.ToArray());
        // Bounds are recomputed so the combined mesh is culled by its true extent.
        currentOutlineData.outlineMesh.RecalculateBounds();
    }

    /// <summary> Outline this gameobject in a color that its highlight outline color is set to, tinge this gameobject in a color that its highlight color is set to, and play a flash animation of the highlight color (highlight color is same as tinge color). </summary>
    /// <param name="highlightProfileIndex"> Index of the situational profile that will be used for outlining, tinging, and hit flashing. If provided profileName string, this value is ignored. </param>
    /// <param name="highlightProfileTag"> Name of the situational profile that will be used for outlining, tinging, and hit flashing. If null or empty, highlightProfileIndex will be used instead. </param>
    public void Highlight(int highlightProfileIndex = 0, string highlightProfileTag = null)
    {
        // Select profile we want to use (if any provided). If a profile name is provided, this takes precedance over idx value.
        SelectProfile(highlightProfileIndex, highlightProfileTag);

        // SelectProfile found neither a matching tag nor a valid index, so any running effects are
        // cleared.
        if (currentProfile == null)
        {
            StopHighlight();
            return;
        }

        // Branches rely on the declaration order of CheddarHighlightType: types ordered before
        // Outline tinge, and Flash and everything after it flash. Reordering the enum changes
        // which branch each effect takes.
        foreach (CheddarHighlightEffect effect in currentProfile.HighlightEffects)
        {
            // Outline
            if (effect.HighlightType == CheddarHighlightType.Outline && isTree == false)
            {
                Outline(effect);
            }
            // Don't alter other visual traits if currently playing the 'hit effect'.
            if (!isFading)
            {
                // Tinge
                if (effect.HighlightType < CheddarHighlightType.Outline)
                {
                    Tinge(effect);
                }

                // Hit
                if (effect.HighlightType >= CheddarHighlightType.Flash)
                {
                    Hit(effect);
                }
            }
        }
    }

    /// <summary> Stop the "Highlight" method effects. </summary>
    public void StopHighlight()
    {
        // Fade Coroutine
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        isFading = false;

        // Material property changes
        if (isTree)
        {
            SetInstanceMatsValues(null);
        }
        else
        {
            if (mpb == null)
            {
                return;
            }
            foreach (Renderer rend in renderersToTinge)
            {
                if (rend)
                {
                    // Only slots whose material declares both tinge properties are written,
                    // because SetMPBValues checks that.
                    rend.GetSharedMaterials(sharedMaterials);
                    for (int i = 0; i < sharedMaterials.Count; i++)
                    {
                        rend.GetPropertyBlock(mpb, i);
                        SetColor(Color.clear);
                        SetVal(0.0f);
                        SetMPBValues(rend, i);
                    }
                }
            }
        }

        // Outline
        if (currentOutlineData != null)
        {
            CheddarHighlightManager.StopOutline(currentOutlineData);
        }

        currentProfile = null;
    }

    /// <summary>
    /// A tag match, tested with exact string equality, wins over the index. Example with profiles
    /// [A, B]: tag "B" selects B; tag "C" with index 0 selects A; no tag with index 5 calls
    /// StopHighlight.
    /// </summary>
    private void SelectProfile(int highlightProfileIndex, string highlightProfileTag)
    {
        // If profile name provided and we have profiles, look for the profile with the provided profile name. (And select it!)
        if (!string.IsNullOrEmpty(highlightProfileTag) && highlightProfiles.Count > 0)
        {
            for (int i = 0; i < highlightProfiles.Count; i++)
            {
                if (highlightProfiles[i] != null && highlightProfiles[i].ProfileTag.Equals(highlightProfileTag))
                {
                    currentProfile = highlightProfiles[i];
                    return;
                }
            }
        }

        // Otherwise, select profile via provided profile idx.
        if (highlightProfiles.Count > highlightProfileIndex && highlightProfiles[highlightProfileIndex] != null)
        {
            currentProfile = highlightProfiles[highlightProfileIndex];
            curProfileIndex = highlightProfileIndex;
        }
        else
        {
            StopHighlight();
        }
    }

    /// <summary>
    /// Writes only into the shared block; nothing reaches a renderer until SetMPBValues applies it.
    /// </summary>
    private void SetColor(Color col)
    {
        if(mpb != null)
        {
            mpb.SetColor("_TingeColor", col);
        }       
    }

    private void SetVal(float val)
    {
        if (mpb != null)
        {
            mpb.SetFloat("_TingeValue", val);            
        }
    }

    /// <summary>
    /// Applies the value stored in ditherRends, and only to renderers listed in renderersToTinge.
    /// Every slot's block is written back, but _Dithering is changed only in materials that declare
    /// it.
    /// </summary>
    public void SetDither(Renderer rend, float a)
    {
        if (rend == null || renderersToTinge.Contains(rend) == false)
            return;

        bool foundrend = ditherRends.TryGetValue(rend, out float f);

        List<Material> mats = new List<Material>();
        rend.GetSharedMaterials(mats);
        for (var i = 0; i < mats.Count; i++)
        {
            rend.GetPropertyBlock(mpb, i);
            if (foundrend == true && mats[i].HasProperty("_Dithering"))
            {
                mpb.SetFloat("_Dithering", f);
                // Runs after _Dithering is set in the block, so the keyword toggle and shadow flag
                // match the new value.
                ChangeMaterialKeywords(rend);
            }
            rend.SetPropertyBlock(mpb, i);
        }
    }

    /// <summary>
    /// Sets two float properties in one pass, each written only to the material slots that declare
    /// it.
    /// </summary>
    public void ChangeMaterialProperty(Renderer rend, ref KeyValuePair<string, float> pair1, ref KeyValuePair<string, float> pair2)
    {
        if (rend == null || renderersToTinge.Contains(rend) == false)
            return;

        List<Material> mats = new List<Material>();
        rend.GetSharedMaterials(mats);
        for (var i = 0; i < mats.Count; i++)
        {
            Material mat = mats[i];
            if (mat.HasProperty(pair1.Key))
            {
                rend.GetPropertyBlock(mpb, i);
                mpb.SetFloat(pair1.Key, pair1.Value);
                rend.SetPropertyBlock(mpb, i);
            }
            if (mat.HasProperty(pair2.Key))
            {
                rend.GetPropertyBlock(mpb, i);
                mpb.SetFloat(pair2.Key, pair2.Value);
                rend.SetPropertyBlock(mpb, i);
            }
        }
    }

    /// <summary>
    /// Same as the two-pair overload for any number of floats, checking each property against each
    /// slot separately.
    /// </summary>
    public void ChangeMaterialProperty(Renderer rend, params KeyValuePair<string, float>[] propertyValuePairs)
    {
        if (rend == null || renderersToTinge.Contains(rend) == false)
            return;

        List<Material> mats = new List<Material>();
        rend.GetSharedMaterials(mats);
        for (var i = 0; i < mats.Count; i++)
        {
            foreach (KeyValuePair<string, float> pair in propertyValuePairs)
            {
                if (mats[i].HasProperty(pair.Key))
                {
                    rend.GetPropertyBlock(mpb, i);
                    mpb.SetFloat(pair.Key, pair.Value);
                    rend.SetPropertyBlock(mpb, i);
                }
            }
        }
    }

    /// <summary>
    /// Sets one colour property on the slots whose material declares it, for renderers listed in
    /// renderersToTinge only.
    /// </summary>
    public void ChangeMaterialColour(Renderer rend, ref KeyValuePair<string, Color> pair)
    {
        if (!rend || renderersToTinge.Contains(rend) == false)
            return;

        List<Material> mats = new List<Material>();
        rend.GetSharedMaterials(mats);
        for (var i = 0; i < mats.Count; i++)
        {
            if (mats[i].HasProperty(pair.Key))
            {
                rend.GetPropertyBlock(mpb, i);
                mpb.SetColor(pair.Key, pair.Value);
                rend.SetPropertyBlock(mpb, i);
            }
        }
    }

    /// <summary>
    /// Sets any number of colour properties; each pair is applied to the slots that declare it.
    /// </summary>
    public void ChangeMaterialColour(Renderer rend, params KeyValuePair<string, Color>[] propertyValuePairs)
    {
        if (!rend || renderersToTinge.Contains(rend) == false)
            return;

        List<Material> mats = new List<Material>();
        rend.GetSharedMaterials(mats);
        for (var i = 0; i < mats.Count; i++)
        {
            foreach (KeyValuePair<string, Color> pair in propertyValuePairs)
            {
                if (mats[i].HasProperty(pair.Key))
                {
                    rend.GetPropertyBlock(mpb, i);
                    mpb.SetColor(pair.Key, pair.Value);
                    rend.SetPropertyBlock(mpb, i);
                }
            }
        }
    }

    /// <summary>
    /// Copies each shared material's main colour into that slot's block, so the block carries the
    /// material's own colour.
    /// </summary>
    void MaintainMaterialColour(Renderer r)
    {
        for (int i = 0; i < r.sharedMaterials.Length; i++)
        {
            r.GetPropertyBlock(mpb, i);
            mpb.SetColor("_Color", r.sharedMaterials[i].color);
            r.SetPropertyBlock(mpb, i);
        }
    }

    void PrintFinalColors(Renderer r)
    {
        for (int i = 0; i < r.sharedMaterials.Length; i++)
        {
            r.GetPropertyBlock(mpb, i);
        }
    }

    /// <summary>
    /// Maps the _Dithering value already in the block to a keyword toggle and shadow flag: 0 turns
    /// the toggle off and receives shadows; 1 turns it on and stops receiving shadows; anything
    /// else, such as 0.5, turns it on and keeps shadows.
    /// </summary>
    void ChangeMaterialKeywords(Renderer rend)
    {
        if (mpb.GetFloat("_Dithering") == 0)
        {
            rend.receiveShadows = true;
            mpb.SetFloat("_DitheringKwToggle", 0);
        }
        else if (mpb.GetFloat("_Dithering") == 1)
        {
            rend.receiveShadows = false;
            mpb.SetFloat("_DitheringKwToggle", 1);
        }
        else
        {
            mpb.SetFloat("_DitheringKwToggle", 1);
            rend.receiveShadows = true;
        }
    }

    /// <summary>
    /// Draws the outline only when the outline data holds the source matching this object's mesh
    /// kind, as set up by Setup.
    /// </summary>
    private void Outline(CheddarHighlightEffect effect)
    {
        if (isSkinnedMesh)
        {
            if (currentOutlineData != null && currentOutlineData.skinnedRend != null)
            {
                StartOutline(effect);
            }
        }
        else if (isAnimatedMesh)
        {
            if (currentOutlineData != null && currentOutlineData.animatedMeshFilters != null && currentOutlineData.animatedMeshFilters.Length > 0)
            {
                StartOutline(effect);
            }
        }
        else
        {
            if (currentOutlineData != null && currentOutlineData.outlineMesh != null && currentOutlineData.refTransform != null)
            {
                StartOutline(effect);
            }
        }
    }

    /// <summary>
    /// Colour and width are copied into the shared outline data on each call, so the last applied
    /// effect decides how the outline looks.
    /// </summary>
    private void StartOutline(CheddarHighlightEffect effect)
    {
        currentOutlineData.outlineColor = effect.HighlightColor;
        currentOutlineData.outlineWidth = effect.OutlineWidth;
        CheddarHighlightManager.Outline(currentOutlineData);
    }

    /// <summary> Outline, tinge and hit flash this gameobject using the first highlight profile. </summary>
    public void Tinge()
    {
        // Select the first profile.
        SelectProfile(0, null);

        if (currentProfile == null)
        {
            StopHighlight();
            return;
        }

        foreach (CheddarHighlightEffect effect in currentProfile.HighlightEffects)
        {
            // Outline
            if (effect.HighlightType == CheddarHighlightType.Outline && isTree == false)
            {
                Outline(effect);
            }
            // Don't alter other visual traits if currently playing the 'hit effect'.
            if (!isFading)
            {
                // Tinge
                if (effect.HighlightType < CheddarHighlightType.Outline)
                {
                    Tinge(effect);
                }

                // Hit
                if (effect.HighlightType >= CheddarHighlightType.Flash)
                {
                    Hit(effect);
                }
            }
        }
    }

    /// <summary>
    /// Applies the effect colour at full strength (fadeVal = 1) to every renderer; it does nothing
    /// without renderers.
    /// </summary>
    private void Tinge(CheddarHighlightEffect effect)
    {
        if (renderersToTinge.Count > 0)
        {
            fadeVal = 1.0f;

            if (isTree)
            {
                SetInstanceMatsValues(effect);
            }
            else
            {
                if (mpb == null)
                    return;
                foreach (Renderer rend in renderersToTinge)
                {
                   
                    rend.GetSharedMaterials(sharedMaterials);
                    for (int i = 0; i < sharedMaterials.Count; i++)
                    {
                        rend.GetPropertyBlock(mpb, i);
                        SetColor(effect.HighlightColor);
                        SetVal(fadeVal);
                        SetMPBValues(rend, i);
                    }
                }
            }
        }


    }

    /// <summary>
    /// Applies the block only when the material in that slot declares both _TingeColor and
    /// _TingeValue; matindex must index the sharedMaterials list filled for this renderer.
    /// </summary>
    void SetMPBValues(Renderer rend, int matindex)
    {
        if (sharedMaterials[matindex].HasProperty("_TingeColor") && sharedMaterials[matindex].HasProperty("_TingeValue"))
        {
            rend.SetPropertyBlock(mpb, matindex);
        }
    }

    /// <summary>
    /// Tree path: reads shared materials to decide and writes to instanced materials from
    /// GetMaterials. Only materials with both tinge properties and _TwoSided equal to 2 change. A
    /// null effect clears the tinge, otherwise the effect colour is written with the current
    /// fadeVal.
    /// </summary>
    void SetInstanceMatsValues(CheddarHighlightEffect effect = null)
    {
        List<Material> sharedmats = new List<Material>();
        List<Material> instancemats = new List<Material>();

        foreach (Renderer rend in renderersToTinge)
        {
           

            if (rend)
            {
                rend.GetSharedMaterials(sharedmats);
                rend.GetMaterials(instancemats);
                for (int i = 0; i < sharedmats.Count; i++)
                { 
                    if (sharedmats[i].HasProperty("_TingeColor") && sharedmats[i].HasProperty("_TingeValue") && sharedmats[i].HasProperty("_TwoSided") && sharedmats[i].GetInt("_TwoSided") == 2)
                    {
                        if (effect != null)
                        {
                            instancemats[i].SetColor("_TingeColor", effect.HighlightColor);
                            instancemats[i].SetFloat("_TingeValue", fadeVal);
                        }
                        else
                        {
                            instancemats[i].SetColor("_TingeColor", Color.clear);
                            instancemats[i].SetFloat("_TingeValue", 0.0f);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// A flash needs at least one renderer to tinge.
    /// </summary>
    private void Hit(CheddarHighlightEffect effect)
    {
        if (renderersToTinge.Count > 0)
            StartFadeIn(effect);
    }

    private void StartFadeIn(CheddarHighlightEffect effect)
    {
        // A flash already running is not restarted, so repeated hits during a fade are ignored.
        if (isFading)
            return;


        isFading = true;
        fadeVal = 0.0f;
        fadeCoroutine = StartCoroutine(FadeIn(effect));
    }

    /// <summary>
    /// Each tick adds FadeSpeed, clamped to 1, and rewrites colour and strength. With FadeSpeed 0.1
    /// and fadeTickRate 5, about ten ticks of 0.5 seconds each reach full strength before fading
    /// out begins.
    /// </summary>
    private IEnumerator FadeIn(CheddarHighlightEffect effect)
    {
        while (fadeVal < 1.0f)
        {
            // Increase fadeVal.
            fadeVal = Mathf.Clamp(fadeVal + effect.FadeSpeed, 0.0f, 1.0f);

            // Change colors
            if (isTree)
            {
                SetInstanceMatsValues(effect);
            }
            else if (mpb != null)
            {
                foreach(Renderer rend in renderersToTinge)
                {
                    rend.GetSharedMaterials(sharedMaterials);
                    for (int i = 0; i < sharedMaterials.Count; i++)
                    {
                        rend.GetPropertyBlock(mpb, i);
                        SetColor(effect.HighlightColor);
                        SetVal(fadeVal);                
                        SetMPBValues(rend, i);
                    }
                }

            }

            yield return new WaitForSeconds(fadeTickRate * 0.1f);
        }

        // Hands over to the fade-out coroutine once full strength is reached.
        StartFadeOut(effect);
    }

    private void StartFadeOut(CheddarHighlightEffect effect)
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        // Fading out always starts from full strength.
        fadeVal = 1;
        fadeCoroutine = StartCoroutine(FadeOut(effect));
    }

    /// <summary>
    /// Lowers strength by FadeSpeed each tick, rewriting only _TingeValue. From 1 with FadeSpeed
    /// 0.25 it writes 0.75, 0.5, 0.25 and 0, then ends on the next check and clears isFading.
    /// </summary>
    private IEnumerator FadeOut(CheddarHighlightEffect effect)
    {
        while (true)
        {
            if (fadeVal <= 0.0f)
            {
                fadeVal = 0.0f;
                isFading = false;
                break;
            }

            // Decrease fadeVal.
            fadeVal = Mathf.Clamp(fadeVal - effect.FadeSpeed, 0.0f, 1.0f);

            // Change colors
            if (isTree)
            {
                SetInstanceMatsValues(effect);
            }
            else if (mpb != null)
            {
                foreach (Renderer rend in renderersToTinge)
                {
                    rend.GetSharedMaterials(sharedMaterials);
                    for (int i = 0; i < sharedMaterials.Count; i++)
                    {
                        rend.GetPropertyBlock(mpb, i);
                        SetVal(fadeVal);
                        SetMPBValues(rend, i);
                    }
                }
            }

            yield return new WaitForSeconds(fadeTickRate * 0.1f);
        }

        // The handle is cleared so StopHighlight has no finished coroutine to stop.
        fadeCoroutine = null;
    }

    void OnDestroy()
    {
        StopHighlight();
        // The combined mesh is created by this component in CreateCombinedMesh, so it is destroyed
        // here; the other mesh kinds leave outlineMesh null.
        if (currentOutlineData != null && currentOutlineData.outlineMesh != null)
            Destroy(currentOutlineData.outlineMesh);
        currentOutlineData = null;
    }
}

/// <summary>
/// One effect within a highlight profile; its type decides whether it outlines, tinges or flashes.
/// </summary>
[Serializable]
public class CheddarHighlightEffect
{
    #region - Inspector Fields -
    [SerializeField] CheddarHighlightType highlightType;
    /// <summary> The color of the outline being drawn around the gameobject. Stick to cool colors for their slight alpha transparency. </summary>
    [SerializeField] [ColorUsage(true, true)] Color highlightColor;
    /// <summary> The width of the outline being drawn around the gameobject. </summary>
    [SerializeField] [Range(0.0f, 1.0f)] float outlineWidth = 0.35f;
    /// <summary> Fade speed of the "hit" flash effect. </summary>
    [SerializeField] [Range(0.0f, 1.0f)] float fadeSpeed = 0.1f;
    #endregion

    #region - Properties -
    public CheddarHighlightType HighlightType
    {
        get { return highlightType; }
    }
    public Color HighlightColor
    {
        get { return highlightColor; }
    }
    public float OutlineWidth
    {
        get { return outlineWidth; }
    }
    public float FadeSpeed
    {
        get { return fadeSpeed; }
    }
    #endregion
}

#region - Outline Data & Profile Class -
/// <summary>
/// Outline input for CheddarHighlightManager. Setup fills one source per mesh kind: skinnedRend,
/// animatedMeshFilters, or outlineMesh with refTransform. Colour and width are refreshed by
/// StartOutline.
/// </summary>
[Serializable]
public class CheddarHighlightOutlineData
{
    public Color outlineColor;
    public Transform refTransform;
    public Mesh outlineMesh;
    public MeshFilter[] animatedMeshFilters;
    public SkinnedMeshRenderer skinnedRend;
    public float outlineWidth;
}

/// <summary>
/// Concrete Renderer-to-float dictionary type used by ditherRends.
/// </summary>
[SerializeField]
public class RendAlphaDict : UnitySerializedDictionary<Renderer, float>
{ }
#endregion
