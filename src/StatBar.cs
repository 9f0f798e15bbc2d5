/*
 * A bar whose image eases toward a target fill. Each Update lerps by deltaTime × fillSpeed, so at
 * speed 4 a 0.25 s frame closes the whole gap. FillRaw jumps at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatBar : Bar
{
    public Image fillImage;
    public float fillSpeed = 4;
    float fillAmount;

    /// <summary>
    /// The image eases to the value set here.
    /// </summary>
    public float FillAmount
    {
        get { return fillAmount; }
        set { fillAmount = value; }
    }

    public void FillRaw(float value)
    {
        fillAmount = value;
        fillImage.fillAmount = value;
    }

    void Update()
    {
        fillImage.fillAmount = Mathf.Lerp(fillImage.fillAmount, fillAmount, Time.deltaTime * fillSpeed);
    }
}
