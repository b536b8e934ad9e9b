/*
 * Lists players waiting for approval to join the current guild, with a "count/limit" member total.
 * Refresh sets the count from the cached guild data, then requests the pending list. Each entry is
 * given Refresh as a callback, so it can reload both the count and the whole list. The list is
 * replaced only when a success response arrives.
 */
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;
using Boomlagoon.JSON;
using System;

namespace Ignite.DataBind.Dialog
{
	public class DialogGuildJoininMemberManageContext : DialogContext<DialogDataGuildJoininMemberManage>
	{
		private Slash.Unity.DataBind.Core.Data.Collection<Ignite.DataBind.Data.GuildJoininMemberContext> joininMembers =
			new Slash.Unity.DataBind.Core.Data.Collection<Ignite.DataBind.Data.GuildJoininMemberContext>();

		public Slash.Unity.DataBind.Core.Data.Collection<Ignite.DataBind.Data.GuildJoininMemberContext> JoininMembers
		{
			get { return this.joininMembers; }
		}

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> memberCountProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		public string MemberCount
		{
			get { return this.memberCountProperty.Value; }
			private set { this.memberCountProperty.Value = value;}
		}

		private readonly Slash.Unity.DataBind.Core.Data.Property<bool> isEmptyProperty =
			new Slash.Unity.DataBind.Core.Data.Property<bool>();

		public bool IsEmpty
		{
			get { return this.isEmptyProperty.Value; }
			private set { this.isEmptyProperty.Value = value;}
		}

		public override void UpdateData(DialogDataGuildJoininMemberManage data)
		{
			Refresh ();
		}

		private void Refresh()
		{
			var guildData = MainGameManager.Instance.PlayerData.GuildData;
			// The count comes from cached guild data, not from the request below; 12 members with
			// a limit of 30 are passed to FormatSlash as "12" and "30".
			this.MemberCount = StringFormatter.FormatSlash(guildData.MemberCount.ToString(), guildData.MemberLimitAmount.ToString());

			RefreshJoininMemberList();
		}

		private void RefreshJoininMemberList()
		{
			APIHelper.GetJoininMemberList(
				(json) =>
				{
					// The clear happens inside the success handler, so the old list stays shown
					// until new data arrives.
					this.JoininMembers.Clear();

					var res = json.GetObject("result");
					var members = res.GetArray("joinin_members");
					foreach (var member in members)
					{			
						var joininMember = new GuildJoininMemberContext(new GuildJoininMemberData(member.Obj), Refresh);
						this.JoininMembers.Add(joininMember);
					}

					// IsEmpty changes only on success; the empty error handler keeps both the list
					// and this flag as they were.
					this.IsEmpty = this.JoininMembers.Count <= 0;
				}, 
				(json) =>
				{
				});
		}

		public void CloseButtonCallback()
		{
			Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildJoininMemberManage);
		}
	}
}
