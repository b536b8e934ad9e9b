/*
 * Every frame, colors the target image with EnabledColor while the toggle is on, and with
 * DisabledColor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIToggleColorController : MonoBehaviour 
{
	public Toggle TargetToggle;
	public Image TargetImage;

	public Color EnabledColor;
	public Color DisabledColor;

	void Update()
	{
		if(TargetToggle.isOn)
		{
			TargetImage.color = EnabledColor;
		}
		else
		{
			TargetImage.color = DisabledColor;
		}
	}
}
