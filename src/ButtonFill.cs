using UnityEngine;
using UnityEngine.UI;


public class ButtonFill : MonoBehaviour
{

    public int finalFillAmount;
    private Image thisImage;
    public Text fillText;
    public float fillAmount;
    // Start is called before the first frame update

    void Start()
    {
        thisImage = GetComponent<Image>();

    }

    public void ChangeFill()
    {
        // Adds the scroll-wheel delta and clamps to Image.fillAmount's 0..1 range; e.g. 0.9 plus
        // 0.2 becomes 1.
        fillAmount = fillAmount + Input.GetAxis("Mouse ScrollWheel");
        fillAmount = Mathf.Clamp(fillAmount, 0.0f, 1.0f);
        thisImage.fillAmount = fillAmount;
    }
    
    public void ResetFill() {
        fillAmount = 0.0f;
        thisImage.fillAmount = fillAmount;
        fillText.text = "DROP";
    }

    // Update is called once per frame
    void Update()
    {

    }
}
