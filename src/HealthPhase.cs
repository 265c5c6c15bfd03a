/*
 * Named phase that matches once HP reaches threshold times maxHP.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class HealthPhase
{
    public string name = "Phase: 00";
    [Range(0,1)]public float threshold = 1.0f;

    public UnityEvent OnEnter;
}
