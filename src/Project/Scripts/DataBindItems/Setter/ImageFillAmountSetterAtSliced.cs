/*
 * Shows a fraction as a bar by resizing an Image's RectTransform along one axis. Awake pins the
 * anchors and pivot to the bottom-left so the size grows from that corner.
 */
using UnityEngine;
using UnityEngine.UI;
using Slash.Unity.DataBind.Foundation.Setters;

[AddComponentMenu("Data Bind/Foundation/Setters/[DB] Image Fill Amount Setter At Sliced")]
public class ImageFillAmountSetterAtSliced : ComponentSingleSetter< Image, float >
{
    [SerializeField]
    private bool isVertical;

    private float maxValue;

    protected override void Awake()
    {
        base.Awake();
        if (Target != null)
        {
            this.Target.rectTransform.anchorMin = new Vector2(0, 0);
            this.Target.rectTransform.anchorMax = new Vector2(0, 0);
            this.Target.rectTransform.pivot = new Vector2(0, 0);

            // The starting width or height is recorded once as the full size.
            this.maxValue = isVertical ? this.Target.rectTransform.sizeDelta.y : this.Target.rectTransform.sizeDelta.x;
        }
    }

    protected override void OnValueChanged(float rate)
    {
        if (Target)
        {
            // A rate of 0.25 with a recorded full width of 200 gives 50, and rates above 1 grow
            // past the original size.
            float curvalue = rate * maxValue;
            this.Target.rectTransform.sizeDelta = isVertical ? new Vector2(this.Target.rectTransform.sizeDelta.x, curvalue) : new Vector2(curvalue, this.Target.rectTransform.sizeDelta.y);
        }
    }
}
