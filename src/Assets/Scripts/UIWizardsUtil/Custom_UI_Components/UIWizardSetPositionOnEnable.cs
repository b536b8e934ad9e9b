/*
 * Each time the object is enabled, resets its RectTransform's upper-right and lower-left offsets
 * to the configured values.
 */
using UnityEngine;

public class UIWizardSetPositionOnEnable : MonoBehaviour 
{
	public Vector2 wantedPosOffsUR;
	public Vector2 wantedPosOffsLD;


	void OnEnable()
	{
		var rt = GetComponent<RectTransform>();

		rt.offsetMax = wantedPosOffsUR;
		rt.offsetMin = wantedPosOffsLD;
	}
}
