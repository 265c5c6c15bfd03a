/// <summary>
/// Item set; the number indexes ItemScroll.setMaterials and every value has a row in UIColorLibrary.
/// </summary>
public enum ItemSet
{
    Iron,
    Fisherman,
    Forged,
    Knight,
    Platinum,
    Steel,
    Magic,
    Nature,
    Pirate,
    Exotic,
    Grey,
    Food,
    WateringCan,
    Torch,
    FishingRod,
    FishRaw
}
