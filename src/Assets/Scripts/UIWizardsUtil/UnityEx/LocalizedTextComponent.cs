using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedTextComponent : MonoBehaviour
{
    public Text textComponent;
    public string key;
    string fallbackString;  // The default non-localized text that comes with the Text component

    /// <summary>
    /// Reset runs when the component is added or reset in the editor. It captures the Text
    /// reference and its current text.
    /// </summary>
    void Reset()
    {
        textComponent = GetComponent<Text>();
        fallbackString = textComponent.text;
    }

    void Start()
    {
        // Passes the captured text as the fallback for the key.
        textComponent.text = key.ToLocalized(fallbackString);
    }
}
