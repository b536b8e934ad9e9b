/*
 * Binds a string to a UI Text. At Start it also swaps the Text's font for the LanguageManager's
 * string or number UI font, as chosen by the serialized fontType.
 */
using UnityEngine;
using UnityEngine.UI;
using Slash.Unity.DataBind.Foundation.Setters;

[AddComponentMenu("Data Bind/UnityUI/Setters/[DB] Text Text Setter With Font (Unity)")]
public class TextTextSetterWithFont : ComponentSingleSetter<Text, string>
{
    public enum FontType
    {
        String,
        Number
    }

    [SerializeField]
    private FontType fontType;

    protected override void Start()
    {
        base.Start();

        // The font is chosen only once at Start, so changing fontType afterwards has no effect.
        if (this.Target != null)
        {
            this.Target.font = this.GetFont();
        }
    }

    private Font GetFont()
    {
        LanguageManager languageManager = Singleton.Normal<LanguageManager>.Instance; ;
     
        switch (this.fontType)
        {
            case FontType.String:
                return languageManager.GetUIStringFont();

            case FontType.Number:
                return languageManager.GetUINumberFont();
            // Unrecognized values fall back to the string font.
            default:
                return languageManager.GetUIStringFont();
        }
    }

    protected override void OnValueChanged(string newValue)
    {
        if (this.Target != null)
        {
            this.Target.text = newValue;
        }
    }
}
