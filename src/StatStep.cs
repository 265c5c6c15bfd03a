/*
 * Serializable threshold for one stat, holding an unsigned step value and whether it has been
 * reached. BuildStatStep sets both at once, which Achievement uses when copying steps.
 */
using UnityEngine;

[System.Serializable]
public class StatStep
{
    [SerializeField] uint stepValue;
    [SerializeField] bool reached;

	public uint StepValue
	{
		get
		{
            return stepValue;
		}
	}

	public bool Reached
	{
		get
		{
            return reached;
		}
	}

    public void SetReached(bool isreached)
    {
        reached = isreached;
    }

    public void BuildStatStep(uint newStepValue, bool newReached)
    {
        stepValue = newStepValue;
        reached = newReached;
    }
}
