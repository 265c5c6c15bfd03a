/*
 * Serializable record of one achievement: its Steam identifier, an unlocked flag, a stat tag with
 * a value, and a list of StatStep thresholds. BuildAchievement fills every field in one call,
 * while SetUnlocked and Lock change only the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Achievement
{
    [SerializeField] string steamID;
    [SerializeField] bool unlocked;
    [SerializeField] string statTag;
    [SerializeField] int statValue;
    [SerializeField] List<StatStep> statSteps = new List<StatStep>();
    StatStep newstatstep;

	public string SteamID
	{
		get
		{
            return steamID;
		}
	}

	public bool Unlocked
	{
		get
		{
            return unlocked;
		}
	}

    public void SetUnlocked()
    {
        unlocked = true;
    }

    public void Lock()
    {
        unlocked = false;
    }

    public string StatTag
	{
		get
		{
            return statTag;
		}
	}

	public int StatValue
	{
		get
		{
            return statValue;
		}
	}

    public List<StatStep> StatSteps
    {
        get
        {
            return statSteps;
        }
    }

    /// <summary>
    /// Each source step is copied into a new StatStep, so later SetReached calls on this
    /// achievement leave the caller's list untouched. The copies are appended to whatever statSteps
    /// already holds.
    /// </summary>
    public void BuildAchievement(bool lockstate, string tag, int value, List<StatStep> steps, string id)
    {
        unlocked = lockstate;
        statTag = tag;
        statValue = value;
        steamID = id;
        if (steps.Count == 0)
        {
            statSteps = new List<StatStep>();
        }
        else
        {
            for (int i = 0; i < steps.Count; i++)
            {
                newstatstep = new StatStep();
                newstatstep.BuildStatStep(steps[i].StepValue, steps[i].Reached);
                statSteps.Add(newstatstep);
            }
        }
        newstatstep = null;
    }
}
