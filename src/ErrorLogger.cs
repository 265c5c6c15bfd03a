/*
 * Appends session, scene and save-file messages to a text log in Unity's persistent data folder.
 * The first time the class is touched, the static constructor writes a session header and hooks
 * scene loads. Every public logger passes its text to WriteToLogFileAsync. That method opens the
 * file in append mode for each message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public static class ErrorLogger
{
    public const string FILENAME = "LenErrorLogs.txt";
    private const string LINE = "\n";

    /// <summary>
    /// Calling this empty method forces the static constructor to run, which writes the session
    /// header and hooks scene loads.
    /// </summary>
    public static void Init() { }
    
    static ErrorLogger()
    {
        WriteToLogFileAsync(string.Format("---------- NEW SESSION: {1} ----------", LINE,
                                          DateTime.Now));

        SceneManager.sceneLoaded += LogSceneLoad;
    }

    public static void LogAllSaveFiles(List<SaveFile> files)
    {
        string saveLog = "Save Files Loaded\n";

        foreach (SaveFile f in files)
        {
            saveLog += $"- Save: {f.worldName} | Ver: {f.version}{LINE}";
        }

        WriteToLogFileAsync(saveLog);
    }

    private static void LogFileStart(SaveFile file)
    {
        WriteToLogFileAsync(string.Format("----- Save: {0} | Ver: {1} -----", file.worldName, file.version));
    }

    public static void LogMessage(string errorLog, bool lineBefore = false, bool lineAfter = false)
    {
        string log = "";
        
        if( lineBefore )
        {
            log += LINE;
        }

        // WriteLineAsync adds its own line end, so lineAfter leaves one blank line after the
        // message.
        log += errorLog;

        if( lineAfter )
        {
            log += LINE;
        }

        WriteToLogFileAsync(log);
    }

    private static void LogSceneLoad(Scene s, LoadSceneMode mode)
    {
        WriteToLogFileAsync($"Player entered scene '{s.name}'");
    }

    public async static void WriteToLogFileAsync(string log)
    {
        string path = System.IO.Path.Combine(Application.persistentDataPath, FILENAME);
        System.IO.StreamWriter file = new System.IO.StreamWriter(path, true);
        await file.WriteLineAsync(log);
        file.Close();
    }
}
