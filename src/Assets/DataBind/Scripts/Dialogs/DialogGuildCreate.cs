/*
 * Backs a dialog that either creates a guild or edits the current guild's settings, chosen by the
 * data's IsCreate flag. UpdateData reads the cost and the join-condition maximum from the constant
 * table and fills the bound fields, blank or from the player's guild. A 0..1 slider picks the
 * minimum stage for joining. EndDragSliderCallback turns it into joinConditionStage, which both
 * the create and modify requests send. Creation goes through a gem-cost confirmation, and the mark
 * is sent as "iconId,backgroundId,iconColor,shadowColor".
 */
using Ignite.DataBind.Data;
using System;
using System.Text.RegularExpressions;
using Boomlagoon.JSON;
using GameUtility;
using UnityEngine;

namespace Ignite.DataBind.Dialog
{
	public class DialogGuildCreateContext : DialogContext<DialogDataGuildCreate>
	{
		/// <summary>
		/// Gem cost of creating a guild, read from the constant table.
		/// </summary>
		private int cost;
		/// <summary>
		/// Stage requirement sent to the server; only EndDragSliderCallback sets it, never the
		/// slider directly.
		/// </summary>
		private int joinConditionStage;
		/// <summary>
		/// Highest selectable stage; a slider value of 1.0 maps to it.
		/// </summary>
		private int guildJoinConditionMax;
		private int guildJoinCondtiionTerm;

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> titleProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<bool> isModifyModeProperty =
			new Slash.Unity.DataBind.Core.Data.Property<bool>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> nameFieldProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<Ignite.DataBind.Data.GuildMarkContext> iconProperty =
			new Slash.Unity.DataBind.Core.Data.Property<GuildMarkContext>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> joinConditionProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<bool> joinApproveProperty =
			new Slash.Unity.DataBind.Core.Data.Property<bool>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<float> sliderValueProperty =
			new Slash.Unity.DataBind.Core.Data.Property<float>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> introductionProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> noticeProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> costProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		public string Title
		{
			get { return this.titleProperty.Value; }
			private set { this.titleProperty.Value = value;}
		}

		public bool IsModifyMode
		{
			get { return this.isModifyModeProperty.Value; }
			private set { this.isModifyModeProperty.Value = value;}
		}

		public string NameField
		{
			get { return this.nameFieldProperty.Value; }
			private set { this.nameFieldProperty.Value = value;}
		}

		public GuildMarkContext Icon
		{
			get { return this.iconProperty.Value; }
			private set { this.iconProperty.Value = value;}
		}

		public string JoinCondition
		{
			get { return this.joinConditionProperty.Value; }
			private set { this.joinConditionProperty.Value = value;}
		}

		public bool JoinApprove
		{
			get { return this.joinApproveProperty.Value; }
			private set { this.joinApproveProperty.Value = value;}
		}

		public float SliderValue
		{
			get { return this.sliderValueProperty.Value; }
			private set { this.sliderValueProperty.Value = value;}
		}

		public string Introduction
		{
			get { return this.introductionProperty.Value; }
			private set { this.introductionProperty.Value = value;}
		}

		public string Notice
		{
			get { return this.noticeProperty.Value; }
			private set { this.noticeProperty.Value = value;}
		}

		public string Cost
		{
			get { return this.costProperty.Value; }
			private set { this.costProperty.Value = value;}
		}

		public override void UpdateData(DialogDataGuildCreate data)
		{
			// When IsAreadyBuild is true nothing is recomputed and the bound fields keep their
			// current values.
			if (this.IsAreadyBuild) return;

			this.guildJoinConditionMax = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("guild_join_condition_best_stage");
			this.guildJoinCondtiionTerm = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("guild_join_condition_drag_term");
			this.cost = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("guild_create_cost");

			this.IsModifyMode = !data.IsCreate;
			this.Cost = cost.ToString();
			this.Title = this.IsModifyMode ? "guild_modify_title".ToLocalized() : "create_guild_confirm_title".ToLocalized();

			// Create mode starts with an empty mark, a blank name, the slider at zero and approval
			// off; Notice and Introduction are not touched.
			if (!this.IsModifyMode)
			{
				this.Icon = new GuildMarkContext();
				this.NameField = string.Empty;
				this.SliderValue = 0.0f;
				this.JoinApprove = false;
			}
			else
			{
				var guildData = MainGameManager.Instance.PlayerData.GuildData;

				this.Icon = new GuildMarkContext(guildData.IconId, guildData.BackgroundId, guildData.IconColor, guildData.ShadowColor, guildData.Ranking);
				this.Notice = guildData.NoticeText;
				this.Introduction = guildData.IntroductionText;
				// Turns the stored stage back into a slider fraction with float division: with a
				// maximum of 100 and stage 30, the slider becomes 0.3.
				this.SliderValue = 1.0f * guildData.JoinConditionStage / guildJoinConditionMax;
				this.JoinApprove = guildData.JoinApprove;
			}

			// Derives the join-condition text and joinConditionStage from the slider so they match
			// before any drag happens.
			EndDragSliderCallback();
		}

		public void CreateGuildCallback()
		{
			// Negative ids mean no mark was chosen. This check and the name check both stop before
			// any confirmation is shown.
			if (this.Icon.IconId < 0 || this.Icon.BackgroundId < 0)
			{
				var alert = new DialogDataFadeAlert("guild_mark_not_select".ToLocalized());
				Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
				return;
			}

			if (string.IsNullOrEmpty(this.NameField))
			{
				var alert = new DialogDataFadeAlert("guild_name_not_input".ToLocalized("길드 이름을 입력해주세요"));
				Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
				return;
			}

			var mainGameManager = MainGameManager.Instance;
			// The best hero's id is taken when the confirmation is built, not when the player
			// confirms.
			int leadHeroId = mainGameManager.PlayerData.GetBestHeroData().Id;

			var desc = string.Format ("create_guild_confirm_desc".ToLocalized(), this.NameField);
			var confirmData = new DialogDataConfirmCost(
				"create_guild_confirm_title".ToLocalized(),
				desc,
				COST_TYPE.GEM,
				this.cost,
				() =>
				{
					// The colors become HTML color strings through ToHtmlCol and are joined with
					// the two ids, separated by commas.
					string mark = string.Format("{0},{1},{2},{3}", this.Icon.IconId.ToString(), this.Icon.BackgroundId.ToString(), this.Icon.IconColor.ToHtmlCol(), this.Icon.ShadowColor.ToHtmlCol());

					GuildService.CreateGuild(this.NameField, mark, this.joinConditionStage, this.JoinApprove, leadHeroId, () =>
					{
						// After creation, the create and guild list dialogs close and the guild
						// main dialog opens.
						Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildCreate);
						Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildList);
						Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataGuildMain());
					});
				}, null);

			Singleton.Normal<DialogManager>.Instance.PushFirst (confirmData);
		}

		public void ModifyGuildSettingCallback()
		{
			// Notice and introduction are escaped with ToJsonType, while CreateGuildCallback sends
			// the guild name as typed.
			var notice = StringFormatter.ToJsonType(this.Notice);
			var introduction = StringFormatter.ToJsonType(this.Introduction);
			var mark = string.Format("{0},{1},{2},{3}", this.Icon.IconId.ToString(), this.Icon.BackgroundId.ToString(), this.Icon.IconColor.ToHtmlCol(), this.Icon.ShadowColor.ToHtmlCol());

			// Editing has no cost confirmation; the dialog closes only when the service callback
			// runs.
			GuildService.ModifyGuild(notice, introduction, mark, this.joinConditionStage, this.JoinApprove, () =>
			{
				Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildCreate);
			});
		}

		public void ChangeGuildMarkCallback()
		{
			// The mark dialog returns an icon, a background and two color hex strings; the
			// background is applied without colors.
			var dialogData = new DialogDataGuildMarkChange((icon, background, iconColorHex, shadowColorHex) =>
			{
				this.Icon.ChangeImage(icon, CSVData.GuildMarkData.MarkType.ICON, iconColorHex, shadowColorHex);
				this.Icon.ChangeImage(background, CSVData.GuildMarkData.MarkType.BACKGROUND, null, null);
			});

			Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
		}

		public void EndDragSliderCallback()
		{
			// Rounds the slider to one decimal, so the stage moves in tenths of the maximum. With
			// a maximum of 100, 0.34 becomes 0.3 and the truncating cast gives 30. Midpoints round
			// to even, so 0.25 gives 0.2.
			double value = Math.Round(this.SliderValue, 1);

			int stage = (int)((value) * this.guildJoinConditionMax);

			var baseStr = "guild_join_condition".ToLocalized();
			this.JoinCondition = string.Format(baseStr, stage);
			this.joinConditionStage = stage;
		}

		public void CloseButtonCallback()
		{
			Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildCreate);
		}

		public void CheckGuildName()
		{
			string pattern = @"[~!@\#$%^&*\()\=+|\\/:;?""<>']";
			// A name holding any listed special character, or matching the forbidden-word table,
			// shows an alert and is cleared before any server check.
			if (this.NameField.Length != this.NameField.Length || Regex.IsMatch(this.NameField, pattern) || Singleton.Normal<CSVData>.Instance.IsForbiddenWord(this.NameField))
			{
				var alert = new DialogDataFadeAlert(errorCode.ErrorMessage(errorCode.Code.is_forbidden_word));
				Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
				ResetNameField();
				return;
			}

			var compareName = string.Copy(this.NameField);
			// The service reports through PushAlert with a localization key; ResetNameField,
			// passed as the last handler, clears the name when the service calls it.
			GuildService.CheckGuildName(string.Copy(this.NameField), PushAlert, null, ResetNameField);
		}

		private void ResetNameField()
		{
			this.NameField = string.Empty;
		}

		private void PushAlert(string descKey)
		{
			// descKey is a localization key, shown as a fading alert.
			var alert = new DialogDataFadeAlert(descKey.ToLocalized());
			Singleton.Normal<DialogManager>.Instance.PushFirst(alert);
		}
	}
}
