using UnityEngine;

/// <summary>
/// The UI's click sounds, played on the game scene's UiSound source unless the effect sounds are muted.
/// The clip of a UISoundType is "ui/" + its lower-cased name in the audio bundle ("ui/button", "ui/tab").
/// </summary>
public static class UISoundController
{
	private const string ClipPathPrefix = "ui/";

	public static void Play(UISoundType type)
	{
		if (EffectSoundManager.Mute)
			return;

		GameSceneController gameScene = SceneController.CurrentSceneController() as GameSceneController;
		if (gameScene == null || gameScene.UiSound == null)
			return;

		AudioClip clip = Singleton.Normal<ResourceManager>.Instance.LoadAudioClip(ClipPathPrefix + type.ToString().ToLower());
		if (clip == null)
			return;

		gameScene.UiSound.Stop();
		gameScene.UiSound.clip = clip;
		gameScene.UiSound.Play();
	}
}
