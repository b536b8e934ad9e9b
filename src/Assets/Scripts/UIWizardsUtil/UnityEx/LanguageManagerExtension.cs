using UnityEngine;
using UnityEngine.UI;

public class FixedLocalizedText : Text
{
    public string key; // Allow the key to be manually edited before generating text
    protected override void Start()
    {
        base.Start();

        // The key is resolved once at Start with an empty fallback.
        text = key.ToLocalized(string.Empty); // string extension method
    }
}
