/*
 * Intro scene controller: on Awake it writes hardware and display details to the log, then waits
 * for the length of the assigned video clip and loads the scene at build index 1. The clip is only
 * used for its length here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using System.Collections;

public class IntroScene : MonoBehaviour
{
    public VideoClip clip;

    private void Awake()
	{
        LogMachineInfo();
        StartCoroutine(WaitForIntro());
    }

    IEnumerator WaitForIntro()
    {
        yield return new WaitForSeconds((float)clip.length);
        SceneManager.LoadScene(1);
    }

    void LogMachineInfo()
	{
        // Turns off stack traces for plain Log messages, so each hardware line is logged without a
        // trace.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);

        Debug.Log("Device model: " + SystemInfo.deviceModel);
		Debug.Log("OS: " + SystemInfo.operatingSystem);
		Debug.Log(string.Format("CPU: {0} {1} threads", SystemInfo.processorType, SystemInfo.processorCount));
		Debug.Log(string.Format("System Memory: {0} MB", SystemInfo.systemMemorySize));
		Debug.Log("GPU Vendor: " + SystemInfo.graphicsDeviceVendor);
		Debug.Log("GPU Name: " + SystemInfo.graphicsDeviceName);
		Debug.Log("GPU Version: " + SystemInfo.graphicsDeviceVersion);
		Debug.Log(string.Format("GPU Memory: {0} MB", SystemInfo.graphicsMemorySize));
		Debug.Log(string.Format("GPU Shader Level: {0}", SystemInfo.graphicsShaderLevel));
		Debug.Log(string.Format("Resolution: {0}x{1} {2}Hz", Screen.currentResolution.width, Screen.currentResolution.height, Screen.currentResolution.refreshRate));
	}

}
