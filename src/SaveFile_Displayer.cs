/*
 * Every frame, lists SaveManager's save folder names and save world names in one text block for
 * CustomDebugger. Each of the two properties returns null when its SaveManager list is null.
 * Otherwise it returns a fresh list of names.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveFile_Displayer : MonoBehaviour
{
    public List<string> SaveFolders
    {
        get
        {
            if (SaveManager.saveFolders == null)
            {
                return null;
            }
            List<string> folderPaths = new();
            foreach (var c in SaveManager.saveFolders)
            {
                // A null folder entry appears as the text Null, so the list keeps one line per
                // entry.
                if (c != null) folderPaths.Add(c.Name);
                else folderPaths.Add("Null");
            }

            return folderPaths;
        }
    }
    
    public List<string> SaveFiles
    {
        get
        {
            if (SaveManager.saveFiles == null)
            {
                return null;
            }
            List<string> folderPaths = new();
            foreach (var c in SaveManager.saveFiles)
            {
                folderPaths.Add(c.worldName);
            }

            return folderPaths;
        }
    }

    private void Update()
    {
        // The text is rebuilt from scratch in each Update, so it always shows SaveManager's
        // current lists.
        var nl = "\n";
        var displayString = "--- Folders ---" + nl;
        foreach (var folder in SaveFolders)
        {
            displayString += folder + nl;
        }

        displayString += "--- Files ---" + nl;
        foreach (var saves in SaveFiles)
        {
            displayString += saves + nl;
        }

        CustomDebugger.WriteToDebugger(displayString);
    }
}
