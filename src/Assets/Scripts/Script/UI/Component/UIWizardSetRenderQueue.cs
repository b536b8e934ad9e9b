/*
 * On Awake, sets this renderer's material render queue to TargetRenderQueue, then removes this
 * component.
 */
using UnityEngine;

public class UIWizardSetRenderQueue : MonoBehaviour 
{
	public int TargetRenderQueue = 5000;

	Material Material
	{
		get {
			return GetComponent<Renderer>().material;
		}
	}
	void Awake() {
		Material.renderQueue = TargetRenderQueue;
		Destroy(this);
	}
}
