/*
 * On pointer down over the required Button, pushes a fade alert with the localized key text, but
 * only when the button's interactable state equals onInteractable, so it can react to presses on a
 * disabled button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PointerDownEventFadeAlert : MonoBehaviour, IPointerDownHandler
{
	[SerializeField]
	bool onInteractable;
    [SerializeField]
    string key;
    Button button;
    Button Button
	{
		get
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }
            return button;
        }
	}
	public void OnPointerDown(PointerEventData eventData)
	{
        if (onInteractable == Button.interactable)
        {   
			DialogDataFadeAlert data = new DialogDataFadeAlert(key.ToLocalized(), null);
            Singleton.Normal<DialogManager>.Instance.PushFirst(data);
		}
	}
}
