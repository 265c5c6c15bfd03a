/*
 * A Unity PropertyAttribute that stores an upper bound, max, for the field it marks.
 */
using UnityEngine;

public class TOD_MaxAttribute : PropertyAttribute {
    public float max;

    public TOD_MaxAttribute(float max) {
        this.max = max;
    }
}
