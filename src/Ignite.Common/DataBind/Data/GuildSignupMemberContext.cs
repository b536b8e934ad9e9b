/*
 * Bindable row for one guild member that adds position, guild point, last attendance and per-row
 * permission flags to the shared base fields. The constructor formats all text once.
 * RefreshButtonState then compares the row's user id with the current player and with the guild's
 * master and submaster to decide which actions the row offers. PushDialogGuildMemberDetail hands
 * this whole context to the member detail dialog.
 */
using UnityEngine;
using System;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Data {
	public class GuildSignupMemberContext : GuildMemberContextBase {
		#region Fields
		private readonly Property<string> positionProperty		= new Property<string>();
		private readonly Property<string> indexedPositionProperty = new Property<string>();
		private readonly Property<string> accrueGuildPointProperty = new Property<string>();
		private readonly Property<string> lastAttendDateProperty = new Property<string>();
		private readonly Property<bool> canKickProperty			= new Property<bool>();
		private readonly Property<bool> canChangePositionProperty = new Property<bool>();
		private readonly Property<bool> canLeaveProperty		= new Property<bool>();
		private readonly Property<bool> canLeadHeroChangeProperty = new Property<bool>();
		#endregion Fields

		#region 프로퍼티	
		public string Position {
			get { return this.positionProperty.Value; }
			private set { this.positionProperty.Value = value; }
		}

		public string IndexedPosition {
			get { return this.indexedPositionProperty.Value; }
			private set { this.indexedPositionProperty.Value = value; }
		}

		public string AccrueGuildPoint {
			get { return this.accrueGuildPointProperty.Value; }
			private set { this.accrueGuildPointProperty.Value = value; }
		}

		public string LastAttendDate {
			get { return this.lastAttendDateProperty.Value; }
			private set { this.lastAttendDateProperty.Value = value; }
		}

		public bool CanKick {
			get { return this.canKickProperty.Value; }
			private set { this.canKickProperty.Value = value; }
		}

		public bool CanChangePosition {
			get { return this.canChangePositionProperty.Value; }
			private set { this.canChangePositionProperty.Value = value; }
		}

		public bool CanLeave {
			get { return this.canLeaveProperty.Value; }
			private set { this.canLeaveProperty.Value = value; }
		}

		public bool CanLeadHeroChange {
			get { return this.canLeadHeroChangeProperty.Value; }
			private set { this.canLeadHeroChangeProperty.Value = value; }
		}

		/// <summary>
		/// Kept so the permission checks and the detail dialog can read the raw member data.
		/// </summary>
		public GuildSignupMemberData Data { get; private set; }
		#endregion 프로퍼티

		public GuildSignupMemberContext(GuildSignupMemberData data): base (data) {
			this.Data = data;
			this.Position = Singleton.Normal<CSVData>.Instance.GetGuildPositionName(data.Position);
			// Wraps the position name in square brackets, so a name like Master becomes [Master].
			this.IndexedPosition = string.Format("[{0}]", Position);
			this.AccrueGuildPoint = string.Format(LanguageManagerExtension.ToLocalized("format_accrue_guild_point", string.Empty), data.AccrueGuildPoint.ToBigNum());
			// The current time is converted to UTC before subtracting, so the stored attendance
			// date is treated as UTC.
			TimeSpan diff = (ServerTime.RealtimeNow.ToUniversalTime() - this.Data.LastAttendDate);
			this.LastAttendDate = StringFormatter.FormatTimeAgo(diff);
			RefreshButtonState();
		}

		private void RefreshButtonState() {
			int myId = (int)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID;
			GuildSignupMemberData masterData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildMaster;
			GuildSignupMemberData submasterData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildSubMaster;

			// Leaving the guild and changing the lead hero are offered only on the player's own
			// row.
			this.CanLeave = this.CanLeadHeroChange = myId == this.Data.UserId;
			// On other rows, the master may kick anyone and change anyone's position, while the
			// submaster may only kick, and never the master; a submaster viewing an ordinary
			// member gets CanKick true, with CanChangePosition left at its initial value.
			if (this.Data.UserId != myId) {
				if(masterData.UserId == myId){
					this.CanKick = this.CanChangePosition = true;
				} else if (submasterData != null && submasterData.UserId == myId && this.Data.Position != CSVData.GuildPositionData.PositionType.MASTER) {
					this.CanKick = true;
				}
			} else {
				// On the player's own row, kicking and repositioning are turned off explicitly.
				this.CanKick = this.CanChangePosition = false;
			}
		}

		public void PushDialogGuildMemberDetail() {
			DialogDataGuildSignupMemberDetail dialogData = new DialogDataGuildSignupMemberDetail (this);
			Singleton.Normal<DialogManager>.Instance.PushFirst (dialogData);
		}
	}
}
