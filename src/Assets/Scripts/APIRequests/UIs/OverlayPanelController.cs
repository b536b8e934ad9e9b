/*
 * Runs a paged overlay tutorial. SetStart shows one page, pauses the game by setting
 * Time.timeScale to 0, and fades in the page's panel image before its text. The next button moves
 * through OverlayPages. On the last page it instead fades out text and panel together, pops the
 * OverlayTutorial dialog, restores timeScale to 1 and destroys this object. bFadeOutBlocker
 * ignores further clicks while that fade-out runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class OverLayPanelController : MonoBehaviour
{
	public GameObject[] OverlayPages;
	public float PanelFadeinTime;
	public float PanelFadeOutTIme;
	public float TextFadeInTime;
	public Action OnEndAction;
	private int _currnetPageIndex;
	private OverLayPageController _currentPage;
	private bool bFadeOutBlocker;
	public void Start()
	{
	}
	public void OnDisable()
	{
		// Disabling the object destroys it, so hiding it with SetActive(false) removes the
		// overlay.
		UnityEngine.Object.Destroy(base.gameObject);
	}
	public void SetStart(int index)
	{
		for (int i = 0; i < this.OverlayPages.Length; i++)
		{
			this.OverlayPages[i].SetActive(false);
		}
		this._currnetPageIndex = index;
		this.OverlayPages[index].SetActive(true);
		this._currentPage = this.OverlayPages[index].GetComponent<OverLayPageController>();
		// The pause lasts until FadeOut restores the time scale.
		Time.timeScale = 0f;
		// Text starts transparent so it appears only after the panel fade in FadeIn hands over to
		// the page's own fade.
		this._currentPage.SetAllButtonAndTextAlpha(0f);
		base.StartCoroutine(this.FadeIn(this.OverlayPages[index].transform));
		// Zeroing the anchored position and sizeDelta makes the page match its anchors exactly.
		RectTransform component = this._currentPage.GetComponent<RectTransform>();
		component.anchoredPosition3D = Vector3.zero;
		component.sizeDelta = Vector2.zero;
	}
	public void OnClickeNextButton()
	{
		// Pages advance while another page follows. With 3 pages, index 2 goes to the fade-out
		// branch.
		if (this._currnetPageIndex < this.OverlayPages.Length - 1)
		{
			this.OverlayPages[this._currnetPageIndex].gameObject.SetActive(false);
			this._currnetPageIndex++;
			this.OverlayPages[this._currnetPageIndex].SetActive(true);
			this._currentPage = this.OverlayPages[this._currnetPageIndex].GetComponent<OverLayPageController>();
			// Pages after the first are shown at full alpha at once, with no fade.
			this._currentPage.SetVisible();
		}
		else
		{
			if (this.bFadeOutBlocker)
			{
				return;
			}
			// The text fades over the panel's fade-out time, so text and panel disappear together.
			this._currentPage.StartFadeOut(this.PanelFadeOutTIme);
			base.StartCoroutine(this.FadeOutAndDestroy(this.OverlayPages[this._currnetPageIndex].transform));
		}
	}
	private IEnumerator FadeIn(Transform tf)
	{
		float startTime = Time.realtimeSinceStartup;
		float passedTime = 0f;
		Image panelImage = tf.GetComponent<Image>();
		if (panelImage != null)
		{
			panelImage.color = new Color(panelImage.color.r, panelImage.color.g, panelImage.color.b, 0f);
			// Real time drives the loop because timeScale is 0 while the overlay is up.
			while (passedTime < this.PanelFadeinTime)
			{
				panelImage.color = new Color(panelImage.color.r, panelImage.color.g, panelImage.color.b, passedTime / this.PanelFadeinTime);
				passedTime = Time.realtimeSinceStartup - startTime;
				yield return new WaitForEndOfFrame();
			}
			panelImage.color = new Color(panelImage.color.r, panelImage.color.g, panelImage.color.b, 1f);
		}
		// The text fade starts only after the panel fade has finished.
		this._currentPage.StartFadeIn(this.TextFadeInTime);
		yield break;
	}
	private IEnumerator FadeOut(Transform tf)
	{
		// StartCoroutine runs this up to its first yield straight away, so the blocker is set
		// before any later click.
		this.bFadeOutBlocker = true;
		float startTime = Time.realtimeSinceStartup;
		float passedTime = 0f;
		Image panelImage = tf.GetComponent<Image>();
		if (panelImage != null)
		{
			while (passedTime < this.PanelFadeOutTIme)
			{
				panelImage.color = new Color(panelImage.color.r, panelImage.color.g, panelImage.color.b, 1f - passedTime / this.PanelFadeOutTIme);
				passedTime = Time.realtimeSinceStartup - startTime;
				yield return new WaitForEndOfFrame();
			}
			panelImage.color = new Color(panelImage.color.r, panelImage.color.g, panelImage.color.b, 0f);
		}
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(new DialogType[]
		{
			DialogType.OverlayTutorial
		});
		// The time scale is restored only after the tutorial dialog has been popped.
		Time.timeScale = 1f;
		this.bFadeOutBlocker = false;
		yield break;
	}
	private IEnumerator FadeOutAndDestroy(Transform tf)
	{
		yield return base.StartCoroutine(this.FadeOut(tf));
		// Waits one extra frame before destroying the object.
		yield return null;
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}
}
