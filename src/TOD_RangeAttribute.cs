/*
 * A Unity PropertyAttribute that holds lower and upper bounds, min and max, for the marked field.
 */
using UnityEngine;

public class TOD_RangeAttribute : PropertyAttribute
{
    public float min;
    public float max;

    public TOD_RangeAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
