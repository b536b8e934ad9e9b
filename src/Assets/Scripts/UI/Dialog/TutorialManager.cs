using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The overlay tutorials (DialogDataOverlayTutorial): each is shown once, until the player has gone through it.
/// Which ones are done is kept in PlayerPrefs ("OverlayTutorial_" + type, a PlayerPrefsX bool).
/// </summary>
public class TutorialManager : Singleton.MonoBehaviour<TutorialManager>
{
	private const string CompletedKeyPrefix = "OverlayTutorial_";

	private readonly HashSet<DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE> _completedTutorials = new HashSet<DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE>();
	private readonly HashSet<DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE> _openedTutorials = new HashSet<DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE>();

	/// <summary>Reads which tutorials the player has completed (the game scene calls it when it starts).</summary>
	public void Initialize()
	{
		_completedTutorials.Clear();
		_openedTutorials.Clear();

		for (DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE type = 0; type < DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE.NUM; ++type)
		{
			if (PlayerPrefsX.GetBool(CompletedKeyPrefix + type.ToString(), false))
			{
				_completedTutorials.Add(type);
			}
		}
	}

	/// <summary>Opens the tutorial unless the player has completed it or it is open already.</summary>
	public void OverlayTutorial(DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE type)
	{
		if (_completedTutorials.Contains(type) || _openedTutorials.Contains(type))
			return;

		_openedTutorials.Add(type);
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataOverlayTutorial(type));
	}

	/// <summary>The player has gone through the tutorial (its dialog closed): it is not shown again.</summary>
	public void CompleteTutorial(DialogDataOverlayTutorial.OVERLAY_TUTORIAL_TYPE type)
	{
		_openedTutorials.Remove(type);
		if (_completedTutorials.Add(type))
		{
			PlayerPrefsX.SetBool(CompletedKeyPrefix + type.ToString(), true);
			PlayerPrefs.Save();
		}
	}
}
