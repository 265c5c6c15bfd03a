/*
 * Sets up a card face with a random background that is flipped upside down half the time.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayingCardUI : MonoBehaviour
{
    public Sprite[] cardGraphics;

    public Image cardImage, numberImage, suitImage;

    public void CreateCard(Sprite number, Sprite suit, Color32 c)
    {
        // The integer overload excludes the upper bound, so every index is reachable.
        cardImage.sprite = cardGraphics[Random.Range(0, cardGraphics.Length )];
        suitImage.sprite = suit;
        numberImage.sprite = number;
        numberImage.color = c;

        // Values 0–49 out of 0–99 give an even chance of the 180° turn.
        if (Random.Range(0, 100) < 50)
        {
            cardImage.transform.localEulerAngles = new Vector3(0, 0, 180);
        }
        else
        {
            cardImage.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
    }

}
