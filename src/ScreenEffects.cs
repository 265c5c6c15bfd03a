/*
 * Gives static access to one scene's camera and fade helpers. The first ScreenEffects to wake
 * becomes the shared instance. It caches the Cinemachine components on the object named CM Camera
 * and the fade image's Animator. Every static call checks HasInstance first; when there is no
 * instance, it logs an error and does nothing.
 */
using Cinemachine;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

public class ScreenEffects : MonoBehaviour
{
    private static ScreenEffects instance;

    public CinemachineRecomposer       recomposer;
    
    public CinemachineVirtualCamera    virtualCamera;
    public GameObject                  cmCamera;
    public Image                       fadeUI;
    public Animator                    animator;
    public float                       speed;
    public bool                        fadeState;
    public Color                       darkColor;
    /// <summary>
    /// One over the absolute value of speed, falling back to 1 when speed is zero; a speed of -4
    /// gives 0.25.
    /// </summary>
    public float                       playSpeed => speed == 0 ? 1f : 1 / Mathf.Abs(speed);

    private void Awake()
    {
        if (instance == null)
        {
            // Later instances leave the first one in place and skip these lookups.
            instance       = this;
            animator       = fadeUI.GetComponentInChildren<Animator>();
            cmCamera       = GameObject.Find("CM Camera");
            recomposer     = cmCamera.GetComponent<CinemachineRecomposer>();
            virtualCamera  = cmCamera.GetComponent<CinemachineVirtualCamera>();
        }
    }

    public static void EnableSmoothFollow(bool follow)
    {
        if (!HasInstance()) return;
        instance.recomposer.m_FollowAttachment = follow ? 1 : 0;
    }

    public static void EnableVirtualCam(bool enable)
    {
        if (!HasInstance()) return;
        instance.virtualCamera.enabled = enable;
    }

    public static void SnapToTarget(Transform t, Vector3 delta)
    {
        if (!HasInstance()) return;
        instance.virtualCamera.OnTargetObjectWarped(t,delta);
    }

    public static void FadeCamera(bool fade, float time = 1f, Color? color = null)
    {
        if (!HasInstance()) return;
        float alpha = instance.fadeUI.color.a;
        instance.fadeUI.color = color ?? instance.darkColor;
        var a = instance.fadeUI.color;
        // Only the colour's RGB changes; the image keeps its current alpha.
        a.a = alpha;
        instance.fadeUI.color = a;
        
        if (time != 0f)
        {
            // Animator speed is one over the duration, so a time of 0.5 plays twice as fast; a
            // time of 0 leaves the speed as it was.
            instance.animator.speed = 1 / Mathf.Abs(time);
        }

        instance.animator.SetBool("ScreenFade", fade);
    }

    public static ScreenEffects GetInstance()
    {
        if (!HasInstance()) return null;
        return instance;
    }

    private static bool HasInstance()
    {
        // Unity's bool test also treats a destroyed instance as missing.
        if (!instance)
        {
            Debug.LogErrorFormat("No screen fader in scene");
        }
        return instance;
    }
}
