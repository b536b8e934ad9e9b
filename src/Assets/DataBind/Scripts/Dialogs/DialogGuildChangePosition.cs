/*
 * Lets the guild master promote a member chosen in the member-detail dialog to master or
 * sub-master. UpdateData stores that member and decides which buttons show. A button press opens a
 * confirmation dialog, and only the confirmation sends the request. The request then closes this
 * dialog and the member-detail dialog, and hands the service a callback that raises a guild-member
 * update notification.
 */
using GameUtility;

namespace Ignite.DataBind.Dialog
{
	public class DialogGuildChangePositionContext : DialogContext<DialogDataGuildChangePosition>
	{
		private readonly Slash.Unity.DataBind.Core.Data.Property<bool> masterButtonActiveProperty =
			new Slash.Unity.DataBind.Core.Data.Property<bool>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<bool> subMasterButtonActiveProperty =
			new Slash.Unity.DataBind.Core.Data.Property<bool>();

		public bool MasterButtonActive
		{
			get { return this.masterButtonActiveProperty.Value; }
			private set { this.masterButtonActiveProperty.Value = value; }
		}

		public bool SubMasterButtonActive
		{
			get { return this.subMasterButtonActiveProperty.Value; }
			private set { this.subMasterButtonActiveProperty.Value = value; }
		}

		public GuildSignupMemberData Data { get; private set; }

		public override void UpdateData(DialogDataGuildChangePosition data)
		{
			this.Data = data.Member.Data;

			var playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
			// Only the guild master sees either button; PlayerID is cast to int to compare with
			// MasterId.
			var isMaster = playerData.GuildData.MasterId == (int)playerData.PlayerID;

			this.MasterButtonActive = isMaster;
			// The sub-master button is hidden when the member already holds that position; the
			// master button has no such check.
			this.SubMasterButtonActive = isMaster && data.Member.Data.Position != CSVData.GuildPositionData.PositionType.SUBMASTER;
		}

		public void ChangePositionToMaster()
		{
			ChangePosition(CSVData.GuildPositionData.PositionType.MASTER);
		}

		public void ChangePositionToSubMaster()
		{
			ChangePosition (CSVData.GuildPositionData.PositionType.SUBMASTER);
		}

		public void CloseCallback()
		{
			Singleton.Normal<DialogManager>.Instance.PopTargetedDialog (DialogType.GuildChangePosition);
		}

		private void ChangePosition(CSVData.GuildPositionData.PositionType type)
		{
			ShowPositions (type);
		}

		private void ShowPositions(CSVData.GuildPositionData.PositionType position)
		{
			var title = "guild_change_position".ToLocalized ();

			string desc = null;
			// A position other than MASTER or SUBMASTER leaves desc null in the confirmation.
			if (position == CSVData.GuildPositionData.PositionType.MASTER)
			{
				desc = "guild_change_master_desc".ToLocalized ();
			}
			else if (position == CSVData.GuildPositionData.PositionType.SUBMASTER)
			{
				desc = "guild_change_submaster_desc".ToLocalized ();
			}

			var data = new DialogDataConfirm(title,
				desc,
				()=>
				{
					// The member is read from Data when the player confirms, so it is the one
					// stored by the latest UpdateData call.
					GuildService.ChangeGuildMemberPosition(this.Data.UserId, position, RefreshGuildMemberTab);
					// Both dialogs are popped right after the request is issued, without waiting
					// for its callback.
					Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildChangePosition);
					Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildSignupMemberDetail);
				});

			Singleton.Normal<DialogManager>.Instance.PushFirst (data);
		}

		private void RefreshGuildMemberTab()
		{
			// Observers of UpdatedGuildMember refresh their member lists once the position change
			// request reports back.
			Singleton.Normal<NotificationCenter>.Instance.Notify (NotificationCenter.Subject.UpdatedGuildMember);
		}
	}
}
