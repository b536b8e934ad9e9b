using System;
using TimeUtillity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the mail box (DialogControllerMailBox): the mail's title, the day it was sent and the time left before it expires.
/// Tapping it opens the mail (DialogDataMailDetail), whose claim calls back the mail box with the mail's id (Initialize).
/// </summary>
public class MailBoxListItem : MonoBehaviour
{
	public Button OpenButton;
	public Text TitleText;
	public Text SendDateText;
	public Text ExpireText;

	private Action<ulong> _onGetReward;
	private MailData _data;

	private void Awake()
	{
		OpenButton.onClick.AddListener(OnClickOpen);
	}

	/// <summary>onGetReward is called with the mail's id once its reward was taken.</summary>
	public void Initialize(Action<ulong> onGetReward)
	{
		_onGetReward = onGetReward;
	}

	public void UpdateByData(MailData data)
	{
		_data = data;

		TitleText.text = GetTitle(data);
		SendDateText.text = data.SendDate;
		ExpireText.text = FormatExpire(data.ExpireDate - ServerTime.Now);
	}

	public void OnClickOpen()
	{
		if (_data == null)
			return;

		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataMailDetail(_data, _onGetReward));
	}

	// The title as the mail's detail shows it (DialogControllerMailDetail): the server's text, or a text key with the mail's params.
	private string GetTitle(MailData data)
	{
		string title = data.TitleText ?? string.Empty;
		object[] param = data.Params ?? new object[0];

		switch (data.MailType)
		{
			case MailData.Type.STR:
			case MailData.Type.ADMIN:
			case MailData.Type.TEST:
			case MailData.Type.EVENT:
				return title.Replace("\\r\\n", "\\n").Replace("\\n", string.Empty);

			case MailData.Type.SHOP:
				{
					title = title.Replace("\\r\\n", "\\n").Replace("\\n", string.Empty);
					if (title != string.Empty || param.Length == 0)
						return title;

					int itemId;
					CSVData.ShopItemData itemData = int.TryParse(param[0] as string, out itemId) ? Singleton.Normal<CSVData>.Instance.GetShopItem(itemId) : null;
					return itemData == null ? title : itemData.Name.ToLocalized();
				}

			case MailData.Type.STAGE:
				return param.Length > 0 ? string.Format(title.ToLocalized(), param[0]) : title.ToLocalized();

			case MailData.Type.ATTEND:
				{
					string format = "str_attend_reward_mail_title".ToLocalized();
					if (param.Length >= 4)
						return string.Format(format, param[1], param[2]);
					if (param.Length >= 2)
						return string.Format(format, param[0], param[1]);
					return format;
				}

			case MailData.Type.COUPON:
				return title.ToLocalized(title);

			case MailData.Type.LEAGUE:
				if (param.Length == 1 && title == "str_name_league_promotion_reward")
					return string.Format(title.ToLocalized(), ((string)param[0]).ToLocalized());
				if (param.Length == 1)
					return title.ToLocalized();
				if (param.Length == 7)
					return string.Format(title.ToLocalized(), param[0], ((string)param[1]).ToLocalized(), ((string)param[2]).ToLocalized());
				return string.Empty;

			default:
				return title.ToLocalized();
		}
	}

	// The time left: whole days while a day or more is left, then hours, minutes and seconds.
	private string FormatExpire(TimeSpan remain)
	{
		if (remain.TotalDays >= 1)
			return string.Format("format_mail_expire_day".ToLocalized("{0}d"), (int)remain.TotalDays);

		return remain.ToTimeString();
	}
}
