using UnityEngine;
using UnityEngine.UI;
using Slash.Unity.DataBind.Foundation.Setters;

/// <summary>
/// Sets the sprite of an image component and resizes it to its native size.
/// </summary>
[AddComponentMenu("Data Bind/UnityUI/Setters/[DB] Image Setter With Nativesize (Unity)")]
public class ImageSetterWithNativeSize : ComponentSingleSetter<Image, Sprite>
{
    [SerializeField]
    private Vector2 scaleMultipler;

    #region Methods

    protected override void OnValueChanged(Sprite newValue)
    {
        // A null sprite leaves the current sprite and size unchanged.
        if (newValue != null)
        {
            this.Target.sprite = newValue;
            this.Target.SetNativeSize();

            // The native size is scaled per axis. A multiplier of (1, 1) keeps it, and (0.5, 0.5)
            // halves it, so the multiplier must be set in the inspector.
            this.Target.rectTransform.sizeDelta = Vector2.Scale(this.Target.rectTransform.sizeDelta, scaleMultipler);
        }
    }

    #endregion
}
