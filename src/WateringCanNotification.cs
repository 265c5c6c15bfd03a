/*
 * Shows a brief notice when the InsufficientWater event fires, fading the image and text alpha
 * along a curve over lifeTime seconds before hiding itself. It subscribes in Awake and then
 * deactivates, so the handler stays attached while hidden and is removed only on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WateringCanNotification : MonoBehaviour
{
    public float lifeTime = 2.0f;

    float startTime;
    float endTime;

    public Image image;
    public TextMeshProUGUI text;
    public AnimationCurve alphaOverLifeTime;

    float targetAlpha => Mathf.InverseLerp(startTime, endTime, Time.time);


    private void Awake()
    {
        EventHandler.InsufficientWater += Notify;

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        EventHandler.InsufficientWater -= Notify;   
    }


    void Notify()
    {
        // A notice that is already showing is not restarted.
        if (gameObject.activeSelf) return;


        startTime = Time.time;
        endTime = startTime + lifeTime;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (Time.time > endTime)
        {
            gameObject.SetActive(false);
        }

        FadeUI();
    }

    private void FadeUI()
    {
        // Life progress from 0 to 1 feeds the curve; with lifeTime 2, one second in evaluates the
        // curve at 0.5.
        float targetAlpha = alphaOverLifeTime.Evaluate(this.targetAlpha);


        if (image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, targetAlpha);
        }    

        if(text)
            text.color = new Color(text.color.r, text.color.g, text.color.b, targetAlpha);
    }
}
