/*
 * Keeps _rect inside a boundary RectTransform. CorrectBoundary stores the boundary and, one frame
 * later, moves _rect to UiHelper's corrected world position. A stored boundary is reapplied in
 * OnEnable, because the coroutine can only start while the object is active.
 */
using Boomlagoon.JSON;
using Slash.Unity.DataBind.Core.Presentation;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiTewakyBoundaryCorrector : MonoBehaviour
{
    RectTransform _cachedRect;

	public RectTransform _rect;

	void OnEnable()
    {
        if (_cachedRect != null)
        {
            CorrectBoundary(_cachedRect);
        }
    }

    internal void CorrectBoundary(RectTransform boundary)
    {
        _cachedRect = boundary;

        if (this.gameObject.active)
        {
            StartCoroutine(DelayedUpdateSequence());
        }
    }

    IEnumerator DelayedUpdateSequence()
    {
        yield return null;

        var neoPos = UiHelper.CorrectBoundaryWorldPos(_cachedRect, _rect);
        
        _rect.position = neoPos;
    }
}
