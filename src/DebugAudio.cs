/*
 * Debug overlay that draws compiledList as a label from the screen's top-left corner and collects
 * the scene's active AudioSource objects at start and every frame.
 */
using GarneZo.Audio;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System;

public class DebugAudio : MonoBehaviour
{

    public List<String> playing = new List<String>();
    public String compiledList = "";

    private AudioSource[] sources;
    void Start()
    {
        sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
    }


    public void OnGUI()
    {
        GUI.Label(new Rect(0, 0, Screen.height, Screen.width), compiledList);
    }

    void Update()
    {
        // Rescanning each frame picks up sources created or destroyed since the last frame.
        sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
    }

}
