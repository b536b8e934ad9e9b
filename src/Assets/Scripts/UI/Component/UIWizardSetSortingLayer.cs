/*
 * On Awake, applies the configured sorting layer name and order to MyRenderer, falling back to
 * this object's Renderer when none is assigned. SetLayer can be called again later to reapply
 * them.
 */
using UnityEngine;

public class UIWizardSetSortingLayer : MonoBehaviour 
{
	public Renderer MyRenderer;

	public string MySortingLayer;
	public int MySortingOrderInLayer;

	void Awake()
	{
		if(MyRenderer == null){
			MyRenderer = GetComponent<Renderer>();
		}

		SetLayer();
	}

	public void SetLayer()
	{
		MyRenderer.sortingLayerName = MySortingLayer;
		MyRenderer.sortingOrder = MySortingOrderInLayer;
	}
}
