/*
 * Shows a brief localized alert when the pointer goes down on this object's Toggle while the
 * toggle isn't interactable; an interactable toggle gets no alert.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TalentTabAlertController : MonoBehaviour, IPointerDownHandler
{
	private Toggle talentToggle;

	private void Awake()
	{
		talentToggle = GetComponent<Toggle>();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (talentToggle.interactable == false)
		{
			DialogData alert = new DialogDataFadeAlert(
				Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("click_disabled_artifacttab"),
				null, 1.5f);
			Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
		}
	}
}
