/*
 * Exposes a PickupBottle method whose body is empty.
 */
using UnityEngine;

public class GlassBottlePickup : MonoBehaviour
{

    public void PickupBottle()
    {

    }
}
