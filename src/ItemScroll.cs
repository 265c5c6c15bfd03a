/*
 * Scroll object that displays an item profile. SetScroll stores the item, shows one randomly
 * chosen scroll mesh, and styles the band material and outline by the item's set, whose numeric
 * value indexes setMaterials. Selecting the scroll hands the item to the popup menu and plays its
 * equip sound at the scroll.
 */
using AmazingAssets.TerrainToMesh;
using UnityEngine;
using Stem;

public class ItemScroll : MonoBehaviour
{
    public ItemProfile thisItem;

    public MeshRenderer itemBand;
    public GameObject[] scrollMeshes;
    public Material[] setMaterials;

    private void OnEnable()
    {
     
    }

    public void SetScroll(ItemProfile i)
    {
        thisItem = i;

        SetupScroll();
    }

    public void Selectitem()
    {
        ItemPopupMenu.selectedItem = thisItem;
        SoundManager.Play3D(thisItem.equipSound, transform.position);
    }

    private void SetupScroll()
    {
        for (int i = 0; i < scrollMeshes.Length; i++)
        {
            scrollMeshes[i].SetActive(false);
        }
        int ran = UnityEngine.Random.Range(0, scrollMeshes.Length);
        scrollMeshes[ran].SetActive(true);
        itemBand.material = setMaterials[(int)thisItem.itemSet];
        GetComponent<HighlightPlus.HighlightEffect>().outlineColor = UIColorLibrary.weaponSetColors[thisItem.itemSet];
    }



}
