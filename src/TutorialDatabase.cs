/*
 * Stores one bool per tutorial prompt key. Load overwrites or adds the saved values, and Reset
 * rebuilds the table with every existing key set to false.
 */
using UnityEngine;


[System.Serializable]
[CreateAssetMenu(menuName = "DataBases/Tutorial")]
public class TutorialDatabase : ScriptableObject
{
    public TutorialPromptDict prompts = new TutorialPromptDict();

    public void Load()
    {
        foreach(var k in SaveManager.dataBases.tutorialPrompts.Keys)
        {
            prompts[k] = SaveManager.dataBases.tutorialPrompts[k];
        }
    }

    public void Reset()
    {
        TutorialPromptDict tempDict = new TutorialPromptDict();
        foreach(string p in prompts.Keys)
        {
            tempDict.Add(p, false);
        }

        prompts = tempDict;
    }
}
