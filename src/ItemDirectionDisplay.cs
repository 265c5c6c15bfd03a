using UnityEngine;

public class ItemDirectionDisplay : MonoBehaviour
{
    public GameObject block;

    //Direction fields
    public GameObject arrowPrefab;
    Vector3 lookAtTarget;
    Quaternion targetRotation;
    public Quaternion playerRot;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        //direction facing
        lookAtTarget = new Vector3(block.transform.position.x, transform.position.y, block.transform.position.z) - transform.position;
        // The target is taken at this object's own height, so the arrow only turns about the
        // vertical axis.
        targetRotation = Quaternion.LookRotation(lookAtTarget, Vector3.up);
        // Moves a fraction of the way each frame, e.g. 4 * 0.0167 ≈ 0.067 at 60 fps.
        arrowPrefab.transform.rotation = Quaternion.Slerp(arrowPrefab.transform.rotation, targetRotation, Time.deltaTime *4);
    }
}
