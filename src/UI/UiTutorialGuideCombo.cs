/*
 * Shows a tutorial text bubble. Init parents it under a target and hides it. SetText offsets and
 * localizes the text, forces the ContentSizeFitter to resize immediately, then has the corrector
 * keep the bubble inside the boundary.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiTutorialGuideCombo : MonoBehaviour
{
	public Text _text;
	public ContentSizeFitter _fitter;
	public UiTewakyBoundaryCorrector _corrector;
	public GameObject _touchObject;

	public RectTransform _rect;
	public EventTrigger _event;

	/// <summary>
	/// An editor reset fills the trigger and rect references from this object.
	/// </summary>
	private void Reset()
	{
		_event = GetComponentInChildren<EventTrigger>();
		_rect = GetComponent<RectTransform>();
	}

	public void SetText(RectTransform boundary, string s, Vector2 offset)
	{
		_text.rectTransform.anchoredPosition3D = offset;
		_text.text = string.IsNullOrEmpty(s) ? string.Empty : s.ToLocalized();

		_fitter.SetLayoutHorizontal();
		_fitter.SetLayoutVertical();

		_corrector.CorrectBoundary(boundary);
	}

	internal void Init(Transform targetTrf)
	{
		transform.SetParent(targetTrf);
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		gameObject.SetActive(false);
		_touchObject.SetActive(false);

		_text.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
	}

	/// <summary>
	/// Removes every entry from the EventTrigger.
	/// </summary>
	internal void ClearEvent()
	{
		_event.triggers.Clear();
	}
}
