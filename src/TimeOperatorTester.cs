/*
 * Exposes TimeData arithmetic for checking in the inspector: set timeA and timeB, call a method,
 * then read result and the day counts. Add and Sub fold timeB into the existing result again on
 * each call.
 */
using UnityEngine;

public class TimeOperatorTester : MonoBehaviour
{
    public float timeAInDays { get { return timeA.timeInDays; } }
    public float timeBInDays { get { return timeB.timeInDays; } }
    public float resultInDays { get { return result.timeInDays; } }

    public TimeData timeA;
    public TimeData timeB;
    public TimeData result;

    public void AddTime()
    {
        result = timeA + timeB;
    }

    public void SubtractTime()
    {
        result = timeA - timeB;
    }

    public void Add()
    {
        result += timeB;
    }

    public void Sub()
    {
        result -= timeB;
    }
}
