/*
 * Invokes OnDragAction once the pointer has been held on this object for RequiredEnterTime
 * seconds. Releasing the pointer or leaving the object before then cancels the pending wait.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class UIDragOnController : MonoBehaviour, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler 
{
	public float RequiredEnterTime;

    public Action OnDragAction;

    public void OnPointerDown(PointerEventData eventData)
    {
        StartCoroutine(StartTouch());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopAllCoroutines();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopAllCoroutines();
    }

    IEnumerator StartTouch()
    {
        yield return new WaitForSeconds(RequiredEnterTime);

        OnDragAction();
    }

}
