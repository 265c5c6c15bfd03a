/*
 * Moves the object forward at 5 units per second each frame until its trigger touches an object
 * tagged "Terrain", then stops for good.
 */
using UnityEngine;

public class OceanSpawnableController : MonoBehaviour
{
    bool isMoving = true;

    private void Update()
    {
        if (isMoving)
        {
            transform.Translate(Vector3.forward * Time.deltaTime * 5);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Terrain")
        {
            isMoving = false;
        }

    }

}
