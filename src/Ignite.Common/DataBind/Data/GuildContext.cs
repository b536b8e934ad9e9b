/*
 * Holds the data-bound values for one row of a guild list UI. The constructor taking GuildData
 * fills every display property from that data, the player's id and CSV tables. It then derives the
 * sign-up State and, from it, the button text and interactivity. RefreshGuildState must run before
 * RefreshButtonState, because the latter reads State. The other two constructors build list-footer
 * rows with no Data: one wraps a refresh action, the other wraps page-navigation actions and a
 * rank-range label. Click handlers forward to those stored actions or, for guild rows, to dialogs
 * and GuildService calls.
 */
using Slash.Unity.DataBind.Core.Presentation;

namespace Ignite.DataBind.Data
{
    using static CSVData;
    using Slash.Unity.DataBind.Core.Data;
    using System;
    using UnityEngine;

    public class GuildContext : Context
    {
        #region Delegate
        /// <summary>
        /// Set only by the refresh-row constructor; RefreshListCallback invokes it without a null
        /// check, so on any other row that call throws NullReferenceException.
        /// </summary>
        private Action refreshCallback;
        /// <summary>
        /// Set only by the paging constructor, like the decrease action below; the page callbacks
        /// invoke them without a null check.
        /// </summary>
        private Action increasePageCallback;
        private Action decreasePageCallback;
        #endregion

        #region Properties Class
        /// <summary>
        /// Each Property&lt;T&gt; backs the public property of the same name, and all setters are
        /// private, so only this class's methods change what the bound view shows.
        /// </summary>
        private readonly Property<string> nameProperty = new Property<string>();
        private readonly Property<GuildMarkContext> guildMarkProperty = new Property<GuildMarkContext>();
        private readonly Property<string> levelProperty = new Property<string>();
        private readonly Property<string> guildPointProperty = new Property<string>();
        private readonly Property<string> expProperty = new Property<string>();
        private readonly Property<float> expSliderProperty = new Property<float>();
        private readonly Property<string> memberCountProperty = new Property<string>();
        private readonly Property<string> joinConditionProperty = new Property<string>();
        private readonly Property<bool> joinApproveProperty = new Property<bool>();
        private readonly Property<string> noticeProperty = new Property<string>();
        private readonly Property<string> introductionProperty = new Property<string>();
        private readonly Property<string> informationProperty = new Property<string>();
        private readonly Property<string> rankingProperty = new Property<string>();
        private readonly Property<string> buttonTextProperty = new Property<string>();
        private readonly Property<bool> buttonInteractableProperty = new Property<bool>();
        private readonly Property<string> dailyAttendProperty = new Property<string>();
        private readonly Property<float> dailyAttendSliderValueProperty = new Property<float>();
        private readonly Property<bool> showButtonProperty = new Property<bool>();
        private readonly Property<bool> isRefreshContextProperty = new Property<bool>();
        private readonly Property<bool> activePageButtonProperty = new Property<bool>();
        private readonly Property<string> refreshTextProperty = new Property<string>();
        private readonly Property<bool> activeIncrasePageProperty = new Property<bool>();
        private readonly Property<bool> activeDecreasePageProperty = new Property<bool>();
        private readonly Property<bool> isMasterProperty = new Property<bool>();
        #endregion

        #region Public Properties
        public string Name
        {
            get { return nameProperty.Value; }
            private set { nameProperty.Value = value; }
        }

        public GuildMarkContext GuildMark
        {
            get { return guildMarkProperty.Value; }
            private set { guildMarkProperty.Value = value; }
        }

        public string Level
        {
            get { return levelProperty.Value; }
            private set { levelProperty.Value = value; }
        }

        public string GuildPoint
        {
            get { return guildPointProperty.Value; }
            private set { guildPointProperty.Value = value; }
        }

        public string Exp
        {
            get { return expProperty.Value; }
            private set { expProperty.Value = value; }
        }

        public float ExpSlider
        {
            get { return expSliderProperty.Value; }
            private set { expSliderProperty.Value = value; }
        }

        public string MemberCount
        {
            get { return memberCountProperty.Value; }
            private set { memberCountProperty.Value = value; }
        }

        public string JoinCondition
        {
            get { return joinConditionProperty.Value; }
            private set { joinConditionProperty.Value = value; }
        }

        public bool JoinApprove
        {
            get { return joinApproveProperty.Value; }
            private set { joinApproveProperty.Value = value; }
        }

        public string Notice
        {
            get { return noticeProperty.Value; }
            private set { noticeProperty.Value = value; }
        }

        public string Introduction
        {
            get { return introductionProperty.Value; }
            private set { introductionProperty.Value = value; }
        }

        public string Information
        {
            get { return informationProperty.Value; }
            private set { informationProperty.Value = value; }
        }

        public string Ranking
        {
            get { return rankingProperty.Value; }
            private set { rankingProperty.Value = value; }
        }

        public string ButtonText
        {
            get { return buttonTextProperty.Value; }
            private set { buttonTextProperty.Value = value; }
        }

        public bool ButtonInteractable
        {
            get { return buttonInteractableProperty.Value; }
            private set { buttonInteractableProperty.Value = value; }
        }

        public string DailyAttend
        {
            get { return dailyAttendProperty.Value; }
            private set { dailyAttendProperty.Value = value; }
        }

        public float DailyAttendSliderValue
        {
            get { return dailyAttendSliderValueProperty.Value; }
            private set { dailyAttendSliderValueProperty.Value = value; }
        }

        public bool ShowButton
        {
            get { return showButtonProperty.Value; }
            private set { showButtonProperty.Value = value; }
        }

        public bool IsRefreshContext
        {
            get { return isRefreshContextProperty.Value; }
            private set { isRefreshContextProperty.Value = value; }
        }

        public bool ActivePageButton
        {
            get { return activePageButtonProperty.Value; }
            private set { activePageButtonProperty.Value = value; }
        }

        public string RefreshText
        {
            get { return refreshTextProperty.Value; }
            private set { refreshTextProperty.Value = value; }
        }

        public bool ActiveIncreasePage
        {
            get { return activeIncrasePageProperty.Value; }
            private set { activeIncrasePageProperty.Value = value; }
        }

        public bool ActiveDecreasePage
        {
            get { return activeDecreasePageProperty.Value; }
            private set { activeDecreasePageProperty.Value = value; }
        }

        public bool IsMaster
        {
            get { return isMasterProperty.Value; }
            private set { isMasterProperty.Value = value; }
        }

        /// <summary>
        /// Null on the refresh and paging rows; RefreshGuildState, JoininButtonClickCallback and
        /// the other methods that read it need the GuildData constructor.
        /// </summary>
        public GuildData Data { get; private set; }
        #endregion

        #region Backing Fields
        public GuildState State { get; private set; }
        #endregion

        #region Enum Type
        /// <summary>
        /// Drives both the button label and interactivity in RefreshButtonState and the action
        /// taken in JoininButtonClickCallback.
        /// </summary>
        public enum GuildState
        {
            AvailiableSingup,
            NotAvailiableSignup,
            CancelSignup
        }
        #endregion

        public GuildContext(GuildData data, bool showButton = true)
        {
            this.Data = data;
            // State is computed first from the player's pending applications and stage progress,
            // because RefreshButtonState at the end of the constructor depends on it.
            this.RefreshGuildState();
            Name = this.Data.Name;
            Level = StringFormatter.FormatLevel(this.Data.Level);
            GuildMark = new GuildMarkContext(this.Data.IconId, this.Data.BackgroundId, this.Data.IconColor, this.Data.ShadowColor, data.Ranking);
            MemberCount = StringFormatter.FormatSlash(this.Data.MemberCount.ToString(), this.Data.MemberLimitAmount.ToString());
            Ranking = StringFormatter.FormatRanking(this.Data.Ranking);
            GuildPoint = data.GuildPoint.ToBigNum();
            // Compares the master id with the player id cast to int; true when the current player
            // leads this guild.
            IsMaster = (data.MasterId == (int)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID);
            Exp = StringFormatter.FormatGuildExp(this.Data.Level, this.Data.Exp);
            // Fraction of the experience needed for the next level, read from the CSV table at
            // Level + 1; for example, 300 exp toward a 600 offset gives 0.5.
            ExpSlider = (float)(this.Data.Exp / Singleton.Normal<CSVData>.Instance.GetGuildOffestExpByLevel(data.Level + 1));
            // A stage requirement of zero or less means anyone may join, so a localized
            // no-condition text replaces the formatted stage.
            if (this.Data.JoinConditionStage <= 0)
                JoinCondition = "guild_join_condition_zero".ToLocalized();
            else
                JoinCondition = StringFormatter.FormatGuildJoinCondtion(this.Data.JoinConditionStage);
            JoinApprove = this.Data.JoinApprove;

            // Null or empty notice and introduction texts fall back to localized placeholders, so
            // the view shows a placeholder rather than a blank field.
            if (string.IsNullOrEmpty(this.Data.NoticeText))
                Notice = "guild_notice_empty".ToLocalized();
            else
                Notice = this.Data.NoticeText;

            if (string.IsNullOrEmpty(this.Data.IntroductionText))
                Introduction = "guild_introduction_empty".ToLocalized();
            else
                Introduction = this.Data.IntroductionText;

            // The localized format receives the master's nickname, the ranking and the accrued
            // guild point, in that argument order.
            Information = string.Format("format_guild_information".ToLocalized(), this.Data.MasterNickName, this.Data.Ranking, this.Data.AccrueGuildPoint);

            DailyAttend = StringFormatter.FormatSlash(this.Data.DailyAttendCount.ToString(), this.Data.MemberCount.ToString());
            // This is float division, so 3 of 12 members attending gives 0.25; a MemberCount of
            // zero yields NaN or infinity instead of throwing.
            DailyAttendSliderValue = (float)this.Data.DailyAttendCount / (float)this.Data.MemberCount;
            ShowButton = showButton;
            // Passing false applies the state-based label and interactivity rather than a forced
            // disable.
            RefreshButtonState(false);
        }

        /// <summary>
        /// Builds the list's refresh row: no guild data, only a stored refresh action and the
        /// refresh label, with all page buttons hidden.
        /// </summary>
        public GuildContext(Action refresh)
        {
            refreshCallback = refresh;
            IsRefreshContext = true;
            ActivePageButton = false;
            ActiveIncreasePage = false;
            ActiveDecreasePage = false;
            this.RefreshText = "guild_list_refresh".ToLocalized();
        }

        /// <summary>
        /// Builds the paging row. The decrease-page flag needs isMax true and the page number below
        /// the page limit.
        /// </summary>
        public GuildContext(bool isMax, int pageNumber, Action increasePage, Action decreasePage)
        {
            increasePageCallback = increasePage;
            decreasePageCallback = decreasePage;
            IsRefreshContext = true;
            ActivePageButton = true;

            var oneMaxCount = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("guild_max_list_count", string.Empty);
            // The page limit is the ranking limit integer-divided by the per-page count, for
            // example 100 / 10 = 10; a per-page count of zero throws DivideByZeroException.
            var limitCount = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("guild_ranking_list_limit", string.Empty) / oneMaxCount;

            // The increase-page button shows on every page except page 1.
            ActiveIncreasePage = pageNumber != 1;
            ActiveDecreasePage = pageNumber < limitCount && isMax;

            // The label range works like this: with 10 per page, page 3 gives end 30 and start 21.
            // The start is always end minus 9.
            var endRankNumber = oneMaxCount * pageNumber;
            var startRankNubmer = endRankNumber - 9;
            RefreshText = string.Format("{0}~{1}", startRankNubmer, endRankNumber);
        }

        /// <summary>
        /// Order matters here. A pending application, meaning the player id is in JoininIds, wins,
        /// so the player can cancel even without meeting the stage requirement. Otherwise the
        /// guild's required stage is compared with the player's STAGE_WORLD_1 achievement, and a
        /// higher requirement blocks sign-up.
        /// </summary>
        public void RefreshGuildState()
        {
            if (this.Data.JoininIds.Contains((int)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID))
                State = GuildState.CancelSignup;
            else if (this.Data.JoinConditionStage > Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1])
                State = GuildState.NotAvailiableSignup;
            else
                State = GuildState.AvailiableSingup;
        }

        /// <summary>
        /// forceOff disables the button but leaves its text as it was, because SetButtonProperty
        /// skips the text when no key is given.
        /// </summary>
        public void RefreshButtonState(bool forceOff = false)
        {
            if (forceOff)
            {
                SetButtonProperty(false);
                return;
            }

            // NotAvailiableSignup keeps the sign-up label but disables the button; CancelSignup
            // switches to the cancel label and stays clickable.
            if (this.State == GuildState.AvailiableSingup) this.SetButtonProperty(true, "guild_signup");
            else if (this.State == GuildState.NotAvailiableSignup) this.SetButtonProperty(false, "guild_signup");
            else if (this.State == GuildState.CancelSignup) this.SetButtonProperty(true, "guild_signup_cancel");
        }

        /// <summary>
        /// A null key leaves ButtonText unchanged and only sets interactivity.
        /// </summary>
        private void SetButtonProperty(bool interactable, string key = null)
        {
            if (key != null)
                ButtonText = key.ToLocalized();
            ButtonInteractable = interactable;
        }

        public void SetButtonVisible(bool show)
        {
            ShowButton = show;
        }

        public void RefreshGuildPoint()
        {
            // Reads the point total from the player's own guild data, not from Data, so the shown
            // value follows the player's guild whichever GuildData this row holds.
            var guildPointdouble = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildData.GuildPoint;
            GuildPoint = guildPointdouble.ToBigNum();
        }

        /// <summary>
        /// Does nothing in NotAvailiableSignup. For a joinable guild it opens the guild detail
        /// dialog with this context; for a pending application it asks GuildService to withdraw it.
        /// </summary>
        public void JoininButtonClickCallback()
        {
            if (this.State == GuildState.AvailiableSingup)
            {
                var dialogData = new DialogDataGuildDetail(this);
                Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
            }
            else if (this.State == GuildState.CancelSignup)
            {
                GuildService.JoinoutGuild(this.Data.Id,
                    () =>
                    {
                        // The first callback drops the player's id from the local pending list,
                        // then recomputes State and the button so the row updates without a
                        // reload.
                        this.Data.JoininIds.Remove((int)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID);
                        RefreshGuildState();
                        RefreshButtonState(false);
                    },
                    () =>
                    {
                        // The second callback closes the guild list dialog.
                        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildList);
                    }
                );
            }
        }

        public void ShowAttendInformationCallback()
        {
            var dialogData = new DialogDataGuildAttendInformation();
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        public void RefreshListCallback()
        {
            refreshCallback();
        }

        public void IncreasePageCallback()
        {
            increasePageCallback();
        }

        public void DecreasePageCallback()
        {
            decreasePageCallback();
        }
    }
}
