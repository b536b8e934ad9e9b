/*
 * Shows an icon and label with a check mark that is toggled by enabling its Image. An editor reset
 * assigns the configured check sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCheckableSpriteTextCombo : MonoBehaviour
{
	[SerializeField]
	Sprite _checkSprite;

	[SerializeField]
	Image _iconImage;
	[SerializeField]
	Image _checkImage;

	[SerializeField]
	Text _iconText;
	
	private void Reset()
	{
		_checkImage.sprite = _checkSprite;
	}

	public void Display(Sprite icon, string text, bool isChecked)
	{
		_iconImage.sprite = icon;
		_iconText.text = text;
		
		if(isChecked)
		{
			_checkImage.enabled = true;
		}
		else
		{
			_checkImage.enabled = false;
		}
	}
}
