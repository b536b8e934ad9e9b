/*
 * Carries the angel reward type and the confirm and cancel actions that
 * DialogControllerAngelRewardAdvertisement reads in Build and on its button clicks.
 */
using System;

public class DialogDataAngelRewardAdvertisement : DialogData
{
	public CSVData.ANGEL_REWARD_TYPE RewardType
	{
		get;
		private set;
	}

	public Action ConfirmCallBack
	{
		get;
		private set;
	}

	public Action CancelCallBack
	{
		get;
		private set;
	}

	public DialogDataAngelRewardAdvertisement(CSVData.ANGEL_REWARD_TYPE type, Action confirm, Action cancel)
		: base(DialogType.AngelReward)
	{
		RewardType = type;
		ConfirmCallBack = confirm;
		CancelCallBack = cancel;
	}
}
