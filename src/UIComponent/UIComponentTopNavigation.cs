using Boomlagoon.JSON;
using Ignite.DataBind;
using Ignite.DataBind.Data;
using Ignite.DataBind.Dialog;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bar over the game scene (GameSceneController.topNavigation): the buttons that open the options, the mailbox (with its "new" mark),
/// the achievements and, where the build has guilds, the guild.
/// </summary>
public class UIComponentTopNavigation : UIComponent
{
	public Button OptionButton;
	public Button MailBoxButton;
	public Button AchievementButton;
	public Button GuildButton;
	public GameObject MailBoxNewImage;

	public override void Initialize()
	{
		base.Initialize();

		OptionButton.onClick.AddListener(OnClickOption);
		MailBoxButton.onClick.AddListener(OnClickMailBox);
		AchievementButton.onClick.AddListener(OnClickAchievement);
		GuildButton.onClick.AddListener(OnClickGuild);

		GuildButton.gameObject.SetActive(Singleton.MonoBehaviour<Config>.Instance.Guild);

		SetMailBoxNewImage(false);
	}

	/// <summary>
	/// The mailbox's "new" mark: on when mail was just sent to the mailbox (a purchase, a coupon), otherwise on while the player has mail newer than the last one seen.
	/// </summary>
	public void SetMailBoxNewImage(bool isNew)
	{
		PlayerData playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
		MailBoxNewImage.SetActive(isNew || (playerData != null && playerData.HasNewMail));
	}

	public void OnClickOption()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataOption());
	}

	public void OnClickMailBox()
	{
		UISoundController.Play(UISoundType.Button);
		MailBoxNewImage.SetActive(false);
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataMailBox());
	}

	public void OnClickAchievement()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataAchievement());
	}

	/// <summary>A guild member gets the guild's window (the guild is loaded first when it is missing or old); anyone else the list of guilds to join.</summary>
	public void OnClickGuild()
	{
		UISoundController.Play(UISoundType.Button);

		PlayerData playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
		if (playerData.IsGuildMember && playerData.NeedUpdate)
		{
			GuildService.Init(OpenGuildDialog);
		}
		else
		{
			OpenGuildDialog();
		}
	}

	private void OpenGuildDialog()
	{
		if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.IsGuildMember)
		{
			Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataGuildMain());
		}
		else
		{
			APIHelper.GetGuildList(DialogGuildListContext.ListType.Available, (JSONObject json) =>
			{
				Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataGuildList(json.GetObject("result")));
			}, null);
		}
	}
}
