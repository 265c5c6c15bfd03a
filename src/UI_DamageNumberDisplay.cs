/*
 * Keeps a floating number over a world target for three seconds: each frame it projects the target
 * into the viewport and sets its anchored position on the canvas two parents up, and a coroutine
 * started in Start destroys it afterwards.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class UI_DamageNumberDisplay : MonoBehaviour
{

    public Transform targetTransform;
    public RectTransform canvasRec;

    public RectTransform thisObjRec;


    void Start()
    {
        StartCoroutine(DestroyObject());

        canvasRec = transform.parent.transform.parent.GetComponent<RectTransform>();

        thisObjRec = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (targetTransform != null)
        {
            Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(targetTransform.position);
            // Viewport coordinates run from 0 to 1; scaling by canvas size and subtracting half
            // centers them, so on a 1920-wide canvas a viewport x of 0.75 gives 480. This relies
            // on anchors at the canvas center.
            Vector2 WorldObject_ScreenPosition = new Vector2(
            ((ViewportPosition.x * canvasRec.sizeDelta.x) - (canvasRec.sizeDelta.x * 0.5f)),
            ((ViewportPosition.y * canvasRec.sizeDelta.y) - (canvasRec.sizeDelta.y * 0.5f)));

            thisObjRec.anchoredPosition = WorldObject_ScreenPosition;
        }
    }

    IEnumerator DestroyObject()
    {
        yield return new WaitForSeconds(3);

        Destroy(gameObject);
    }
}
