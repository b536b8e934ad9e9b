/*
 * Sets the sprite on TargetToggle's own image to match its state: pressed when on, normal when
 * off. The disabled sprite wins when the toggle is not interactable, because that check runs last.
 * RedrawSpriteForce takes the on state and interactability from its arguments instead, and
 * OnPreesed ignores interactability.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIToggleImageController : MonoBehaviour 
{
	public Toggle TargetToggle;
	public Image TargetImage;

	public Sprite PressedImage;
	public Sprite NormalImage;
	public Sprite DisabledImage;
	void OnEnable()
	{
		RedrawSpriteBaseOnToggle();
	}

	public void RedrawSpriteBaseOnToggle()
	{
		if(TargetToggle.isOn)
		{
			TargetToggle.image.sprite = PressedImage;
		}
		else
		{
			TargetToggle.image.sprite = NormalImage;
		}
		
		if (!TargetToggle.interactable)
		{
			TargetToggle.image.sprite = DisabledImage;
		}
	}
	
	public void RedrawSpriteForce(bool isOn, Toggle toggleButton )
	{
		if(isOn)
		{
			TargetToggle.image.sprite = PressedImage;
		}
		else
		{
			TargetToggle.image.sprite = NormalImage;
		}
		
		if (!toggleButton.IsInteractable())
		{
			TargetToggle.image.sprite = DisabledImage;
		}
    
	}

	public void OnPreesed(bool press)
	{
		if(press)
		{
			TargetToggle.image.sprite = PressedImage;
		}
		else
		{
			TargetToggle.image.sprite = NormalImage;
		}
	}
}
