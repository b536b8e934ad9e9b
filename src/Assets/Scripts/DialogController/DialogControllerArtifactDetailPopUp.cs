using System;
using UnityEngine;
using UnityEngine.UI;

// Shows an owned artifact: icon, name and level, its options at that level, and the ancient coins the next level costs.
// Level up asks the artifact's row to upgrade it (ArtifactListItem.OnClickLevelUpButtonByPopUp) and shows the new level
// when the server has answered; Destroy opens the destroy dialog, which closes this one too; Close closes it.
public class DialogControllerArtifactDetailPopUp : DialogController
{
	// No table or constant names a gem price for destroying an artifact; the server's answer carries the gems left.
	private const int DestroyCostGem = 0;

	public Image ArtifactIconImg;
	public Text ArtifactNameText;
	public Text OptionText;
	public Text LevelUpCostText;
	public Button LevelUpButton;
	public Text LevelUpButtonText;
	public Button DestroyButton;
	public Text DestroyButtonText;
	public Button CloseButton;

	private DialogDataArtifactDetailPopUp _data;

	protected override void Awake()
	{
		base.Awake();
		LevelUpButton.onClick.AddListener(OnClickLevelUpButton);
		DestroyButton.onClick.AddListener(OnClickDestroyButton);
		CloseButton.onClick.AddListener(OnClickCloseButton);
	}

	public override void Build(DialogData data)
	{
		// Data of another type is ignored and the artifact already shown stays as it was.
		if (!(data is DialogDataArtifactDetailPopUp))
		{
			return;
		}
		_data = data as DialogDataArtifactDetailPopUp;

		Refresh();
	}

	private void Refresh()
	{
		if (_data == null)
		{
			return;
		}

		PlayerData.ArtifactData artifact = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetArtifact(_data.ArtifactId);
		// The artifact is no longer owned, as after it is destroyed: the popup closes itself
		// rather than showing stale data.
		if (artifact == null)
		{
			Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ArtifactDetailPopUp);
			return;
		}

		LanguageManager language = Singleton.Normal<LanguageManager>.Instance;
		CSVData.ArtifactData metaData = artifact.Metadata.Value;

		ArtifactIconImg.sprite = Resources.Load<Sprite>(string.Format("artifact_icon/{0}", metaData.Icon));
		ArtifactNameText.text = string.Format("{0} Lv.{1}", language.ConvertStringInLanguage(metaData.Name), artifact.CurrentLevel);

		OptionText.text = string.Empty;
		foreach (CSVData.ArtifactOptionData option in artifact.Options)
		{
			OptionText.text += string.Format("{0} {1:0}% \n", language.ConvertStringInLanguage(string.Format("artifact_{0}", option.Type)), option.GetOptionStringOfCurrentLevel(artifact.CurrentLevel));
		}

		DestroyButtonText.text = language.ConvertStringInLanguage("artifact_destroy_title");

		// At max level no cost is shown and the button stays off.
		if (artifact.CurrentLevel >= metaData.MaxLevel)
		{
			LevelUpCostText.text = string.Empty;
			LevelUpButtonText.text = language.ConvertStringInLanguage("artifact_level_up_max");
			LevelUpButton.interactable = false;
			return;
		}

		// Cost × rate^level, rounded down: Cost 100, rate 1.5 and level 3 give floor(337.5) = 337.
		double cost = Math.Floor(metaData.Cost * Math.Pow(metaData.UpgradeCostIncreaseRate, artifact.CurrentLevel));
		LevelUpCostText.text = StringUtil.BigNumberToString(cost);
		LevelUpButtonText.text = language.ConvertStringInLanguage("artifact_levelup");
		// The button is off without enough coins, or without a row to send the request.
		LevelUpButton.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin >= cost && _data.ListItem != null;
	}

	public void OnClickLevelUpButton()
	{
		if (_data == null || _data.ListItem == null)
		{
			return;
		}

		// One request at a time: the button comes back with the answer.
		LevelUpButton.interactable = false;
		// Refresh runs with the answer and sets the button again from the coins.
		_data.ListItem.OnClickLevelUpButtonByPopUp(Refresh);
	}

	public void OnClickDestroyButton()
	{
		UISoundController.Play(UISoundType.Button);
		if (_data == null)
		{
			return;
		}

		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataArtifactDestroyPopUp(_data.ArtifactId, DestroyCostGem));
	}

	public void OnClickCloseButton()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ArtifactDetailPopUp);
	}

	public override void OnClose()
	{
		base.OnClose();
		// Clicks that arrive after the close find no data and do nothing.
		_data = null;
	}
}
