/*
 * Builds the text for a dialog listing the guild members who attended today, and the time left
 * until attendance renews. Each attending member in the player's guild signup list becomes a
 * "[position] nickname" line. Everything is rebuilt on every UpdateData call.
 */
using GameUtility;

namespace Ignite.DataBind.Dialog
{
	public class DialogGuildAttendInformationContext : DialogContext<DialogDataGuildAttendInformation>
	{
		private readonly Slash.Unity.DataBind.Core.Data.Property<System.TimeSpan> refreshTimeProperty =
			new Slash.Unity.DataBind.Core.Data.Property<System.TimeSpan>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> attendInformationProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		public System.TimeSpan RefreshTime
		{
			get { return this.refreshTimeProperty.Value; }
			private set { this.refreshTimeProperty.Value = value;}
		}

		public string AttendInformation
		{
			get { return this.attendInformationProperty.Value; }
			private set { this.attendInformationProperty.Value = value;}
		}

		public override void UpdateData(DialogDataGuildAttendInformation data)
		{
			// This can be negative once the renewal moment has passed; no clamping is done here.
			this.RefreshTime = GuildSignupMemberData.AttendRenewalTime - ServerTime.RealtimeNow;

			string attendInformation = string.Empty;
			foreach (var member in MainGameManager.Instance.PlayerData.GuildSignupMemberDatas)
			{
				if (member.TodayAttend == false)
					continue;

				attendInformation += string.Format("[{0}] {1}\n", Singleton.Normal<CSVData>.Instance.GetGuildPositionName(member.Position), member.NickName);
			}

			if (string.IsNullOrEmpty(attendInformation))
			{
				this.AttendInformation = "nobody_attend".ToLocalized();
			}
			else
			{
				// Drops the trailing "\n" left by the last appended line, so two attendees give
				// "[A] x\n[B] y" with no empty final line.
				attendInformation = attendInformation.Remove(attendInformation.Length - 1);
				this.AttendInformation = attendInformation;
			}
		}

		public void CloseButtonCallback()
		{
			Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildAttendInformation);
		}
	}
}
