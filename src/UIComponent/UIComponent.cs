using UnityEngine;

/// <summary>
/// A part of the game scene's UI: the main tabs (StateController switches them), the bottom and top navigation and the currency HUD.
/// GameSceneController.Start calls Initialize once on each; a tab is shown by OnEnter and hidden by OnExit.
/// </summary>
public class UIComponent : MonoBehaviour
{
	/// <summary>The game scene's controller (the "SceneController" object).</summary>
	protected GameSceneController GameSceneController
	{
		get { return SceneController.CurrentSceneController() as GameSceneController; }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	public virtual void Initialize()
	{
	}

	/// <summary>The component comes on screen: its object is switched on (a tab's coroutines start after this).</summary>
	public virtual void OnEnter()
	{
		gameObject.SetActive(true);
	}

	/// <summary>The component leaves the screen: its object is switched off, which stops its updates and coroutines.</summary>
	public virtual void OnExit()
	{
		gameObject.SetActive(false);
	}
}
