/// <summary>
/// Cosmetic slot; the numbers index the equipped cosmetics array and are stored in saves.
/// </summary>
public enum CosmeticType
{
    Hair = 0,
    Jackets = 1,
    Shirts = 2,
    Pants = 3,
    BodyType = 4,
    Eyebrows = 5,
    Head = 6
}
