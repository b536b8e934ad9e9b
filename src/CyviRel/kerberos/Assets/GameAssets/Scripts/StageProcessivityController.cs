using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The area name and the stage progress ("Stage N\nstep / steps") shown over the battle; each battle state sets them.
/// </summary>
public class StageProcessivityController : MonoBehaviour
{
	public Text AreaNameText;
	public Text ProcessivityText;

	// The texts' shadow (offset and colour) that the battle state asks for; nothing is drawn, so it is only kept.
	private Vector2 _shadowDistance;
	private Color _shadowColor;

	public void initialize()
	{
		Font font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		AreaNameText.font = font;
		ProcessivityText.font = font;

		SetAreaText(string.Empty, string.Empty, _shadowDistance, _shadowColor);
	}

	public void SetAreaText(string areaName, string processivity, Vector2 shadowDistance, Color shadowColor)
	{
		AreaNameText.text = areaName;
		ProcessivityText.text = processivity;
		_shadowDistance = shadowDistance;
		_shadowColor = shadowColor;
	}
}
