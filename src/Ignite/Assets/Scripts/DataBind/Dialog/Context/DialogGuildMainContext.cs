/*
 * Backs the main dialog for the player's own guild. UpdateData rebuilds the guild and tab contexts
 * from player data on every call. The info tab selection and the guild point observer are set up
 * only on first build. The other handlers open the settings, attendance info and chat dialogs,
 * close this dialog, or claim the attendance reward through GuildService.
 */
namespace Ignite.DataBind.Dialog
{
    using Data;
    using Singleton;
    using Slash.Unity.DataBind.Core.Data;
    using Data = Slash.Unity.DataBind.Core.Data;

    public class DialogGuildMainContext : DialogContext<DialogDataGuildMain>
    {
        private readonly Property<GuildContext> guildProperty = new Property<GuildContext>();

        public GuildContext Guild
        {
            get { return this.guildProperty.Value; }
            private set { this.guildProperty.Value = value; }
        }

        private readonly Property<GuildRankingTabContext> rankingTabProperty = new Property<GuildRankingTabContext>();

        public GuildRankingTabContext RankingTab
        {
            get { return this.rankingTabProperty.Value; }
            private set { this.rankingTabProperty.Value = value; }
        }

        private readonly Property<GuildArtifactTabContext> artifactTabProperty = new Property<GuildArtifactTabContext>();

        public GuildArtifactTabContext ArtifactTab
        {
            get { return this.artifactTabProperty.Value; }
            private set { this.artifactTabProperty.Value = value; }
        }

        private readonly Property<GuildMemberTabContext> memberTabProperty = new Property<GuildMemberTabContext>();

        public GuildMemberTabContext MemberTab
        {
            get { return this.memberTabProperty.Value; }
            private set { this.memberTabProperty.Value = value; }
        }

        private readonly Property<bool> activeSettingButtonProperty = new Property<bool>();

        public bool ActiveSettingButton
        {
            get 
            { 
                return this.activeSettingButtonProperty.Value; 
            }
            private set 
            { 
                this.activeSettingButtonProperty.Value = value; 
            }
        }

        private readonly Property<bool> canGetRewardProperty = new Property<bool>();

        public bool CanGetReward
        {
            get { return this.canGetRewardProperty.Value; }
            private set { this.canGetRewardProperty.Value = value; }
        }

        private readonly Property<bool> isInfoProperty = new Property<bool>();

        /// <summary>
        /// IsInfo, IsRanking, IsArtifact, IsMember and IsBattle are tab flags. Of these, only
        /// IsInfo is set in this class, to true on first build.
        /// </summary>
        public bool IsInfo
        {
            get { return this.isInfoProperty.Value; }
            private set { this.isInfoProperty.Value = value; }
        }

        private readonly Property<bool> isRankingProperty = new Property<bool>();

        public bool IsRanking
        {
            get { return this.isRankingProperty.Value; }
            private set { this.isRankingProperty.Value = value; }
        }

        private readonly Property<bool> isArtifactProperty = new Property<bool>();

        public bool IsArtifact
        {
            get { return this.isArtifactProperty.Value; }
            private set { this.isArtifactProperty.Value = value; }
        }

        private readonly Property<bool> isMemberProperty = new Property<bool>();

        public bool IsMember
        {
            get { return this.isMemberProperty.Value; }
            private set { this.isMemberProperty.Value = value; }
        }

        private readonly Property<bool> isBattleProperty = new Property<bool>();

        public bool IsBattle
        {
            get { return this.isBattleProperty.Value; }
            private set { this.isBattleProperty.Value = value; }
        }
        
        public override void UpdateData(DialogDataGuildMain data)
        {
            // Both the guild record and the member list must be loaded. If either is null, the
            // error is logged and no contexts are built, so earlier values stay in place.
            if (MainGameManager.Instance.PlayerData.GuildData == null || MainGameManager.Instance.PlayerData.GuildSignupMemberDatas == null)
            {
                UnityEngine.Debug.LogError("GuildMainContext - UpdateData() - GuildData is null");

                return;
            }

            // These contexts are replaced on every call, so repeated UpdateData calls show fresh
            // player data.
            this.Guild = new GuildContext(MainGameManager.Instance.PlayerData.GuildData, true);
            // Only the guild master sees the settings button: the player id is cast to int and
            // compared with the guild's MasterId.
            this.ActiveSettingButton = (int)MainGameManager.Instance.PlayerData.PlayerID == this.Guild.Data.MasterId;
            // CanGetReward mirrors the member's IsGetAttendReward flag.
            this.CanGetReward = MainGameManager.Instance.PlayerData.MyGuildMemberData.IsGetAttendReward;
            this.RankingTab = new GuildRankingTabContext();
            this.ArtifactTab = new GuildArtifactTabContext();
            this.MemberTab = new GuildMemberTabContext();

            // The observer is registered only inside the first-build branch, so repeated
            // UpdateData calls do not add more observers.
            if (this.IsAreadyBuild)
            {
                return;
            }

            this.IsInfo = true;
            // The lambda reads this.Guild when the notification fires, so it refreshes whichever
            // GuildContext the latest UpdateData created.
            Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.UpdateGuildPoint, () => this.Guild.RefreshGuildPoint());
        }

        public void CloseButtonCallback()
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildMain);
        }

        public void ChangeGuildSetting()
        {
            var dialogData = new DialogDataGuildCreate(false);
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        public void GetAttendRewardCallback()
        {
            // Availability is checked against player data, not against the bound CanGetReward
            // flag. When the reward is unavailable, a fade alert with the
            // guild_attend_reward_not_availiable text is shown and no request is sent.
            if (!MainGameManager.Instance.PlayerData.MyGuildMemberData.IsGetAttendReward)
            {
                var message = LanguageManagerExtension.ToLocalized("guild_attend_reward_not_availiable", string.Empty);
                var dialogData = new DialogDataFadeAlert(message);
                Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);

                return;
            }

            GuildService.GetAttendReward(
                () => 
                { 
                    // Once GuildService invokes this callback, CanGetReward is cleared locally;
                    // player data is not re-read here.
                    this.CanGetReward = false;
                });
        }

        public void AttendInfoCallback()
        {
            var dialogData = new DialogDataGuildAttendInformation();
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        public void ChatButtonCallback()
        {
            var dialogData = new DialogDataGuildChat();
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }
    }
}
