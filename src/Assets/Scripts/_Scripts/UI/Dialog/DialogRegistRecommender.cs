/*
 * Runs the dialog where the player enters a recommender code. Start fills the labels with
 * localized text and shows the reward amount from ConstantValue, and Build only checks the dialog
 * type. OnClickConfirm rejects codes shorter than six characters with an alert. Otherwise it sends
 * the code and the device identifier to the server. On success it shows an alert whose close
 * callback marks the player's event flag and pops this dialog.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerRegistRecommender : DialogController
{
	public InputField RecommenderCodeInput;

	public Text TitleText;

	public Text RecommenderRegistDescText;

	public Text RecommenderInputText;

	public Text RecommenderCodeConfirmButtonText;

	public Text RecommendedRewardTitleText;

	public Text RecommendedRewardAmountText;

	protected override void Start()
	{
		base.Start();
		// The amount label uses the language's number font, set before its text.
		this.RecommendedRewardAmountText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
		this.TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_regist_recommender", string.Empty);
		this.RecommenderRegistDescText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_regist_recommender_desc", string.Empty);
		this.RecommenderInputText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_recommender_input_title", string.Empty);
		this.RecommenderCodeConfirmButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("confirm", string.Empty);
		this.RecommendedRewardTitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("recommendee_reward_title", string.Empty);
		this.RecommendedRewardAmountText.text = ConstantValue.RecommendedRewardAmount.ToString();
	}

	public override void Build(DialogData data)
	{
		if (data.Type != DialogType.RegistRecommender)
		{
			return;
		}
	}

	public override void OnClose()
	{
		base.OnClose();
	}

	public void OnClickCloseButton()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.RegistRecommender);
	}

	public void OnClickConfirm()
	{
		UISoundController.Play(UISoundType.Button);
		// Only the length is checked here: "ABC12" gets the wrong-input alert and no request is
		// sent, while "ABC123" goes to the server.
		if (this.RecommenderCodeInput.text.Length < 6)
		{
			DialogData dialog = new DialogDataAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_wrong_input", string.Empty), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_wrong_recommender_code", string.Empty), null);
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
			return;
		}
		APIHelper.RegistRecommenderCode(this.RecommenderCodeInput.text, SystemInfo.deviceUniqueIdentifier, delegate(JSONObject json)
		{
			DialogData dialog2 = new DialogDataAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_complete_input_recommender_code", string.Empty), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_alert_recommended_rewarded", string.Empty), delegate()
			{
				// Slot 2 set to "t" is what the options dialog's Build compares against to hide
				// its recommender input, so after a success the entry point disappears the next
				// time that dialog is built.
				Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.EventArguments[2] = "t";
				Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.RegistRecommender);
			});
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialog2);
		}, null);
	}
}
