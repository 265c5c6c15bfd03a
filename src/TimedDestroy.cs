/*
 * Counts destroyTime down by frame time and acts once when it reaches zero. turnOffParent
 * deactivates the parent and beats both other flags; destroy beats turnOff; with no flag set,
 * nothing happens.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour
{
    public float destroyTime = 2;
    public bool destroy;
    public bool turnOff;
    public bool turnOffParent;
    private bool turnedOffBefore;
    
    void Update()
    {
        destroyTime -= Time.deltaTime;
        if(destroyTime <= 0 && turnedOffBefore == false)
        {
            turnedOffBefore = true;
            if (destroy == true && turnOffParent == false)
            {
                Destroy(gameObject);
            }
            else if (turnOff == true && turnOffParent == false)
            {
                gameObject.SetActive(false);
            }
            else if (turnOffParent == true)
            {
                gameObject.transform.parent.gameObject.SetActive(false);

            }
        }
    }
}
