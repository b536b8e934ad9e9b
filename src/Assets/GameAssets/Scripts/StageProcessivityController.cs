using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The area name and the stage progress ("Stage N\nstep / steps") shown over the battle; each battle state sets them.
/// </summary>
public class StageProcessivityController : MonoBehaviour
{
	public Text AreaNameText;
	public Text ProcessivityText;

	/// <summary>
	/// Called from GameSceneController.Start; the texts stay empty until a battle state sets them.
	/// </summary>
	public void initialize()
	{
		// Both texts use the current language's UI font.
		Font font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		AreaNameText.font = font;
		ProcessivityText.font = font;

		AreaNameText.text = string.Empty;
		ProcessivityText.text = string.Empty;
	}

	// The texts' shadow (offset and colour) that the battle state asks for is not kept: nothing is drawn.
	public void SetAreaText(string areaName, string processivity, Vector2 shadowDistance, Color shadowColor)
	{
		AreaNameText.text = areaName;
		ProcessivityText.text = processivity;
	}
}
