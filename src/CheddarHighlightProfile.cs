/*
 * Defines a ScriptableObject asset, made from the CheddarHighlight/Profile menu, that holds a tag
 * string and a list of highlight effects.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Cheddar Highlight Profile", menuName = "CheddarHighlight/Profile")]
public class CheddarHighlightProfile : ScriptableObject
{
    [SerializeField] private string profileTag;
    public string ProfileTag { get => profileTag; }

    [SerializeField] private List<CheddarHighlightEffect> highlightEffects = new();
    /// <summary>
    /// The getter returns the list itself, so callers can change its contents.
    /// </summary>
    public List<CheddarHighlightEffect> HighlightEffects { get => highlightEffects; }
}
