/*
 * A Unity PropertyAttribute that stores a lower bound, min, for the field it marks.
 */
using UnityEngine;

public class TOD_MinAttribute : PropertyAttribute {
    public float min;

    public TOD_MinAttribute(float min) {
        this.min = min;
    }
}
