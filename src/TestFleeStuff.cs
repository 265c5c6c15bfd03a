/*
 * Holds a single inspector-assigned GameObject reference and has no behaviour.
 */
using UnityEngine;

public class TestFleeStuff : MonoBehaviour {
    public GameObject badTouch;
}
