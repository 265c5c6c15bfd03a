using UnityEngine;

public class ScaleImageToScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Resize();
    }

    /// <summary>
    /// Stretches the sprite to cover the main orthographic camera's view exactly, without keeping
    /// its aspect ratio.
    /// </summary>
    void Resize()
    {
        var rend = GetComponent<SpriteRenderer>();

        if (rend == null)
            return;

        // Scale is reset first so that the sprite bounds read below are not already affected by an
        // earlier resize.
        transform.localScale = new Vector3(1, 1, 1);

        //Get default sprite with and height
        float width = rend.sprite.bounds.size.x;
        float height = rend.sprite.bounds.size.y;

        //Create dimensions for camera view
        float worldScreenHeight = Camera.main.orthographicSize * 2.0f;
        // Example: orthographic size 5 gives height 10; at 1920x1080 the width is 10/1080*1920,
        // about 17.78.
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        //Scale x and y
        Vector3 xy = transform.localScale;
        xy.x = worldScreenWidth / width;
        transform.localScale = xy;

        Vector3 yz = transform.localScale;
        yz.y = worldScreenHeight / height;
        transform.localScale = yz;
    }
}
