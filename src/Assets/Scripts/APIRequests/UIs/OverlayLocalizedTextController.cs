/*
 * When Start runs, fills the Text on the same GameObject with the UI font and the string for
 * LocalizedStringKey. It also applies the overlay description colour unless bIgnoreColorValue is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
public class OverlayLocalizedTextController : MonoBehaviour
{
	public string LocalizedStringKey;
	private Text _text;
	public bool bIgnoreColorValue;
	public void Start()
	{
		// Needs a Text component on this GameObject, or the next line throws.
		this._text = base.GetComponent<Text>();
		this._text.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		this._text.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(this.LocalizedStringKey, string.Empty);
		if (!this.bIgnoreColorValue)
		{
			this._text.color = ConstantValue.OverlayDescText;
		}
	}
}
