/// <summary>
/// Playing card suit, in the order of the blackjack suit sprites.
/// </summary>
public enum CardSuit
{
    Spade,
    Diamond,
    Heart,
    Club
}
