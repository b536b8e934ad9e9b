/*
 * Fades the alpha of a page's texts and button images while keeping each colour's RGB. The fades
 * run as coroutines timed by realtimeSinceStartup and resumed at end of frame, so they still
 * progress while the overlay panel holds Time.timeScale at 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class OverLayPageController : MonoBehaviour
{
	public Text[] Texts;
	public Image[] ButtonImages;
	public void StartFadeIn(float textfadeinTime)
	{
		base.StartCoroutine(this.FadeIn(textfadeinTime));
	}
	public void StartFadeOut(float textFadeOutTime)
	{
		base.StartCoroutine(this.FadeOut(textFadeOutTime));
	}
	public void SetVisible()
	{
		this.SetAllButtonAndTextAlpha(1f);
	}
	public void SetAllButtonAndTextAlpha(float alphaValue)
	{
		for (int i = 0; i < this.ButtonImages.Length; i++)
		{
			this.ButtonImages[i].color = new Color(this.ButtonImages[i].color.r, this.ButtonImages[i].color.g, this.ButtonImages[i].color.b, alphaValue);
		}
		for (int j = 0; j < this.Texts.Length; j++)
		{
			this.Texts[j].color = new Color(this.Texts[j].color.r, this.Texts[j].color.g, this.Texts[j].color.b, alphaValue);
		}
	}
	private IEnumerator FadeIn(float time)
	{
		float startTime = Time.realtimeSinceStartup;
		float passedTime = 0f;
		this.SetAllButtonAndTextAlpha(0f);
		startTime = Time.realtimeSinceStartup;
		passedTime = 0f;
		while (passedTime < time)
		{
			// Alpha is elapsed time over duration, so a 0.5 s fade at 0.25 s gives 0.5. The final
			// set after the loop lands exactly on 1, and a zero duration skips the loop.
			this.SetAllButtonAndTextAlpha(passedTime / time);
			passedTime = Time.realtimeSinceStartup - startTime;
			yield return new WaitForEndOfFrame();
		}
		this.SetAllButtonAndTextAlpha(1f);
		yield break;
	}
	private IEnumerator FadeOut(float time)
	{
		float startTime = Time.realtimeSinceStartup;
		float passedTime = 0f;
		this.SetAllButtonAndTextAlpha(1f);
		while (passedTime < time)
		{
			// Mirrors FadeIn: 1 minus the elapsed fraction, ending at exactly 0.
			this.SetAllButtonAndTextAlpha(1f - passedTime / time);
			passedTime = Time.realtimeSinceStartup - startTime;
			yield return new WaitForEndOfFrame();
		}
		this.SetAllButtonAndTextAlpha(0f);
		yield break;
	}
}
