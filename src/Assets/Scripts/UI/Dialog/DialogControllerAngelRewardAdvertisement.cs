/*
 * Shows the angel reward ad offer. Build accepts only AngelReward data, stores it, sets the
 * localized texts, and picks the reward icon and description by reward type. Confirm and cancel
 * each run the stored callback and then pop this dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerAngelRewardAdvertisement : DialogController
{
	[SerializeField]
	public Text TitleText;

	[SerializeField]
	public Text DescriptionText;

	[SerializeField]
	public Image RewardIcon;

	[SerializeField]
	public Text RewardDescriptionText;

	[SerializeField]
	public Text ConfirmText;

	[SerializeField]
	public Text CancelText;

	public DialogDataAngelRewardAdvertisement Data
	{
		get;
		private set;
	}

	public override void Build(DialogData data)
	{
		if (data.Type != global::DialogType.AngelReward)
		{
			// If the type differs, Build returns without touching Data, so the previous Data and
			// texts remain.
			return;
		}
		Data = (data as DialogDataAngelRewardAdvertisement);
		TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("angel_reward_ad_title");
		DescriptionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("angel_reward_ad_desc");
		ConfirmText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("show_advertisement");
		CancelText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("cancel");
		// EQUIPMENT_GRADE_2_TO_5 and ANCIENT_COIN_10 have their own art and text. Every other
		// reward type falls back to the gem icon and gem description.
		if (Data.RewardType == CSVData.ANGEL_REWARD_TYPE.EQUIPMENT_GRADE_2_TO_5)
		{
			RewardIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_reward/icon_weapon_random");
			RewardDescriptionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("angel_reward_ad_equipment");
		}
		else if (Data.RewardType == CSVData.ANGEL_REWARD_TYPE.ANCIENT_COIN_10)
		{
			RewardIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_reward/ancient_coin");
			RewardDescriptionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("angel_reward_ad_ancient_coin");
		}
		else
		{
			RewardIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("shop_icon/icon_gem_110");
			RewardDescriptionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("angel_reward_ad_gem");
		}
	}

	/// <summary>
	/// Needs Build to have stored Data with a confirm action. The action runs before the pop, while
	/// this dialog is still on the stack.
	/// </summary>
	public void OnClickConfirm()
	{
		UISoundController.Play(UISoundType.Button);
		Data.ConfirmCallBack();
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(global::DialogType.AngelReward);
	}

	/// <summary>
	/// Same order as confirm: the cancel action runs, then the dialog is popped.
	/// </summary>
	public void OnClickCancel()
	{
		UISoundController.Play(UISoundType.Button);
		Data.CancelCallBack();
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(global::DialogType.AngelReward);
	}

	public override void OnClose()
	{
		base.OnClose();
	}
}
