/*
 * Keeps a static reference to the location title display and shows new titles through the text
 * animator.
 */
using UnityEngine;
using TMPro;
using Febucci.UI;

public class LocationTitleController : MonoBehaviour
{
    public static LocationTitleController Instance { get; private set; }

    public TextMeshProUGUI textMesh;
    public TextAnimatorPlayer textAnimator;

    void Awake()
    {
        // The first instance is kept; later ones do not replace it.
        if(Instance == null)
        {
            Instance = this;
        }
    }

    public void Animate(string text)
    {
        textAnimator.ShowText(text);
    }
}
