/*
 * Shows a world note with one randomly chosen look, and fills the shared UI with its title and
 * text while selected.
 */
using UnityEngine;
using TMPro;

public class NoteController : MonoBehaviour
{
    public string noteTitle;
    [TextArea(3, 10)]
    public string noteText;

    public TextMeshProUGUI sentenceText;
    public TextMeshProUGUI titleText;

    public GameObject UIGroup;

    public GameObject[] notePrefabs;

    void Start()
    {
        Setup();
    }

    public void Setup()
    {
        for (int i = 0; i < notePrefabs.Length; i++)
        {
            notePrefabs[i].SetActive(false);
        }

        // Integer Random.Range excludes the upper bound, so with 3 prefabs the index is 0, 1 or 2.
        notePrefabs[Random.Range(0, notePrefabs.Length)].SetActive(true);
    }

    public void Select()
    {
        titleText.text = this.noteTitle;
        sentenceText.text = this.noteText;
        UIGroup.SetActive(true);
    }

    public void DeSelect()
    {
        UIGroup.SetActive(false);
    }
}
