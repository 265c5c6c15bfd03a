/*
 * Player hooks that broadcast checkpoint record and reload through ExampleScript's static events.
 */
using UnityEngine;

public class ExamplePlayer : MonoBehaviour
{
    void SetCheckPointInformation()
    {
        ExampleScript.OnRecordCheckPoint();
    }

    void Die()
    {
        ExampleScript.OnLoadFromCheckPoint();
    }
}
