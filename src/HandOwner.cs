/// <summary>
/// Whose blackjack hand.
/// </summary>
public enum HandOwner
{
    Player,
    Dealer
}
