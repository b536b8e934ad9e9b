/*
 * Holds a long and a short text label. Start gives both the UI string font, and Set fills both at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiLongAndShortTextCombo : MonoBehaviour
{
    public Text LongerText;
    public Text ShorterText;

    // Use this for initialization
    public void Start()
    {
        LongerText.font = ShorterText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
    }

    public void Set(string longText, string shortText)
    {
        this.LongerText.text = longText;
        this.ShorterText.text = shortText;
    }
}
