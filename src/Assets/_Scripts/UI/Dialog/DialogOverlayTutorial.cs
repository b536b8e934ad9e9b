/*
 * Shows one overlay tutorial panel chosen by the dialog data and reports that tutorial complete
 * when the dialog closes. Build instantiates the prefab at the tutorial type's index, stretches it
 * over tutorialChildPanel and starts it at step 0. The _isOn flag blocks a second panel until
 * OnClose resets it. Start marks the dialog as holding.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerOverlayTutorial : DialogController
{
	public OverLayPanelController[] OverlayPanelPrefabs;

	public Transform tutorialChildPanel;

	/// <summary>
	/// The panel instance created by Build; OnClose destroys it and clears this field.
	/// </summary>
	private OverLayPanelController _currentOverlayPanel;

	/// <summary>
	/// True between a successful Build and OnClose, so repeated Build calls do not stack panels.
	/// </summary>
	private bool _isOn;

	public DialogDataOverlayTutorial Data { get; private set; }

	protected override void Start()
	{
		base.Start();
		this._isOn = false;
		base.IsHolding = true;
	}

	public override void Build(DialogData data)
	{
		if (data.Type != DialogType.OverlayTutorial)
		{
			return;
		}
		// A second Build while a panel is showing is ignored, including its data, so Data keeps
		// the first tutorial type.
		if (!this._isOn)
		{
			this._isOn = true;
			this.Data = (data as DialogDataOverlayTutorial);
			// The enum value is the array index, e.g. PARTY (1) uses the second prefab, so
			// OverlayPanelPrefabs must follow the enum order.
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.OverlayPanelPrefabs[(int)this.Data.TutorialType].gameObject);
			gameObject.transform.SetParent(this.tutorialChildPanel);
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			// Zero size, offsets and position with anchors from (0,0) to (1,1) make the panel fill
			// tutorialChildPanel exactly.
			gameObject.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			gameObject.GetComponent<RectTransform>().offsetMin = Vector2.zero;
			gameObject.GetComponent<RectTransform>().offsetMax = Vector2.zero;
			gameObject.GetComponent<RectTransform>().anchorMax = Vector2.one;
			gameObject.GetComponent<RectTransform>().anchorMin = Vector2.zero;
			this._currentOverlayPanel = gameObject.GetComponent<OverLayPanelController>();
			this._currentOverlayPanel.gameObject.SetActive(true);
			this._currentOverlayPanel.SetStart(0);
		}
	}

	public override void OnClose()
	{
		base.OnClose();
		// This reads Data, which only Build sets, so OnClose expects Build to have run with an
		// OverlayTutorial request.
		Singleton.MonoBehaviour<TutorialManager>.Instance.CompleteTutorial(this.Data.TutorialType);
		UnityEngine.Object.Destroy(this._currentOverlayPanel);
		this._currentOverlayPanel = null;
		this._isOn = false;
	}
}
