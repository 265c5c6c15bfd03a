/*
 * Appends lines to EditorEventLog.txt on the desktop. MakeFile builds the path in the shared
 * static field and writes a start marker, so it must run before LogString.
 */
using UnityEngine;
using System.IO;
using System;

public class FileWriter : MonoBehaviour {
   public static string desktopPath;

    public string testString;

    public void MakeFile() {
        desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        desktopPath += "\\EditorEventLog.txt";
        System.IO.File.AppendAllText(desktopPath, "Log Start \n");
    }

    public void LogString(string s) {
        System.IO.File.AppendAllText(desktopPath, s + "\n");
    }
}
