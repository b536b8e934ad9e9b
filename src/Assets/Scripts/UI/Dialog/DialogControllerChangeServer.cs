/*
 * Lets the player switch between the korea and global servers. Build disables the button for the
 * server stored in PlayerPrefs, and any value other than "global" counts as korea. Confirming a
 * choice syncs achievements, then wipes the preferences, stores the new server and restarts the
 * game.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerChangeServer : DialogController
{
	[SerializeField]
	public Button Korea;

	[SerializeField]
	public Button Global;

	public override void Build(DialogData data)
	{
		if (!(data is DialogDataChangeServer))
		{
			UnityEngine.Debug.Log("Invalid DialogDataType");
		}
		else if (PlayerPrefs.GetString(Singleton.MonoBehaviour<Config>.Instance.talvotorServerTypeKey) == "global")
		{
			Global.interactable = false;
		}
		else
		{
			Korea.interactable = false;
		}
	}

	public void OnClickCloseButton()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(global::DialogType.ChangeServer);
	}

	public void OnClickKoreaServerButton()
	{
		UISoundController.Play(UISoundType.Button);
		ShowChangeServerDialog("korea");
	}

	public void OnClickGlobalServerButton()
	{
		UISoundController.Play(UISoundType.Button);
		ShowChangeServerDialog("global");
	}

	private void ShowChangeServerDialog(string server)
	{
		// Both sync outcomes call RestartAnywayCallback, so a failed sync does not block the
		// switch.
		DialogDataConfirm d = new DialogDataConfirm("change_server_title".ToLocalized(), "change_server_desc".ToLocalized(), delegate
		{
			Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SynchronizationAchievement(delegate
			{
				RestartAnywayCallback(server);
			}, delegate
			{
				RestartAnywayCallback(server);
			}, 1, Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentStage());
		});
		Singleton.Normal<DialogManager>.Instance.PushFirst(d);
	}

	private void RestartAnywayCallback(string server)
	{
		// DeleteAll runs before the key is written, so the chosen server is the only preference
		// kept.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString(Singleton.MonoBehaviour<Config>.Instance.talvotorServerTypeKey, server);
		PlayerPrefs.Save();
		// The iPhone build asks the user to restart and quits when the alert is acknowledged.
		// Other platforms restart directly.
		if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
		{
			DialogDataAlert d = new DialogDataAlert(string.Empty, "requre_to_restart_desc".ToLocalized(), delegate
			{
				UnityEngine.Application.Quit();
			});
			Singleton.Normal<DialogManager>.Instance.PushFirst(d);
		}
		else
		{
			global::SceneController.RestartGame();
		}
	}
}
