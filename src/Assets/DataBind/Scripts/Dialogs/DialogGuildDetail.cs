/*
 * Shows one guild's details and lets the player ask to join it. On success, the player's id is
 * added to the guild's join-request list and the GuildContext refreshes its state and buttons. The
 * dialog then closes with a success alert. On failure, only the buttons are reset and the dialog
 * closes.
 */
namespace Ignite.DataBind.Dialog
{
	public class DialogGuildDetailContext : DialogContext<DialogDataGuildDetail>
	{
		private readonly Slash.Unity.DataBind.Core.Data.Property<Ignite.DataBind.Data.GuildContext> guildProperty =
			new Slash.Unity.DataBind.Core.Data.Property<Ignite.DataBind.Data.GuildContext>();

		public Ignite.DataBind.Data.GuildContext Guild
		{
			get { return this.guildProperty.Value; }
			private set { this.guildProperty.Value = value;}
		}

		public override void UpdateData(DialogDataGuildDetail data)
		{
			this.Guild = data.Guild;
		}

		public void JoininButtonCallback()
		{
			GuildService.JoininGuild(this.Guild.Data.Id,
				()=>
				{
					// Changes the GuildContext passed in the dialog data, so views bound to that
					// same object update as well.
					this.Guild.Data.JoininIds.Add((int)MainGameManager.Instance.PlayerData.PlayerID);
					this.Guild.RefreshGuildState();
					this.Guild.RefreshButtonState(false);
					Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildDetail);

					Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataFadeAlert("guild_joinin_success_desc".ToLocalized()));
				}, 
				()=>
				{
					this.Guild.RefreshButtonState (false);
					Singleton.Normal<DialogManager>.Instance.PopTargetedDialog (DialogType.GuildDetail);
				});
		}

		public void CloseButtonCallback()
		{
			Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildDetail);
		}
	}
}
