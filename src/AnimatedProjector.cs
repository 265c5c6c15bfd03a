/*
 * Animates a light's cookie by cycling through frames at fps frames per second, wrapping back to
 * the first frame after the last.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedProjector : MonoBehaviour
{
    public bool runEditor = true;
    public float fps = 30f;
    public bool reload = false;
    public string TextureToReload;
    public Texture2D[] frames;
    int frameIndex;
    Light projector;
    void Awake()
    {
        projector = GetComponent<Light>();
        // Shows frame 0 at once; later frames follow every 1/fps seconds, about 0.033 s at 30 fps.
        NextFrame();
        InvokeRepeating("NextFrame", 1 / fps, 1 / fps);
    }

    void NextFrame()
    {
        projector.cookie = frames[frameIndex];
        frameIndex = (frameIndex + 1) % frames.Length;
    }
}
