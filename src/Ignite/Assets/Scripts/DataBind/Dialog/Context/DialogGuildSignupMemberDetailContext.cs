/*
 * Backs the detail dialog for one guild member. UpdateData stores the member and its data and
 * formats the time since the member last attended. RefreshButtonActive then decides which of four
 * actions the viewing player may use: lead hero change, leaving the guild, position change and
 * kick. The action handlers open a party picker, confirmation dialogs or the position change
 * dialog, and call GuildService once the player confirms.
 */
namespace Ignite.DataBind.Dialog
{
    using Data;
    using Singleton;
    using Slash.Unity.DataBind.Core.Data;
    using Data = Slash.Unity.DataBind.Core.Data;

    public class DialogGuildSignupMemberDetailContext : DialogContext<DialogDataGuildSignupMemberDetail>
    {
        /// <summary>
        /// Data of the member shown, kept separately from Member for use by the handlers below.
        /// </summary>
        private GuildSignupMemberData Data;

        private readonly Property<GuildSignupMemberContext> memberProperty = new Property<GuildSignupMemberContext>();

        public GuildSignupMemberContext Member
        {
            get { return this.memberProperty.Value; }
            private set { this.memberProperty.Value = value; }
        }

        private readonly Property<string> latelyAttendDateProperty = new Property<string>();

        public string LatelyAttendDate
        {
            get { return this.latelyAttendDateProperty.Value; }
            private set { this.latelyAttendDateProperty.Value = value; }
        }

        private readonly Property<bool> activeSignoutProperty = new Property<bool>();

        public bool ActiveSignout
        {
            get { return this.activeSignoutProperty.Value; }
            private set { this.activeSignoutProperty.Value = value; }
        }

        private readonly Property<bool> activeKickoutProperty = new Property<bool>();

        public bool ActiveKickout
        {
            get { return this.activeKickoutProperty.Value; }
            private set { this.activeKickoutProperty.Value = value; }
        }

        private readonly Property<bool> activeChangePositionProperty = new Property<bool>();

        public bool ActiveChangePosition
        {
            get { return this.activeChangePositionProperty.Value; }
            private set { this.activeChangePositionProperty.Value = value; }
        }

        private readonly Property<bool> activeChangeLeadHeroProperty = new Property<bool>();

        public bool ActiveChangeLeadHero
        {
            get { return this.activeChangeLeadHeroProperty.Value; }
            private set { this.activeChangeLeadHeroProperty.Value = value; }
        }
        
        public override void UpdateData(DialogDataGuildSignupMemberDetail data)
        {
            this.Member = data.Member;
            this.Data = this.Member.Data;
            // Server real time in UTC minus LastAttendDate. DateTime subtraction ignores kinds, so
            // LastAttendDate must hold a UTC value for the elapsed time to be correct.
            this.LatelyAttendDate = StringFormatter.FormatTimeAgo(ServerTime.RealtimeNow.ToUniversalTime() - this.Member.Data.LastAttendDate);

            this.RefreshButtonActive();
        }

        private void RefreshButtonActive()
        {
            bool bTrue = true;
            GuildSignupMemberData GuildMaster = MainGameManager.Instance.PlayerData.GuildMaster;
            GuildSignupMemberData GuildSubMaster = MainGameManager.Instance.PlayerData.GuildSubMaster;
            int currentPlayerID = (int)MainGameManager.Instance.PlayerData.PlayerID;
            bool bTemp = bTrue;
            // Viewing one's own entry enables only lead hero change and leaving. Viewing any other
            // member enables position change and kick, which the rank checks below can only
            // narrow.
            bTemp = (currentPlayerID == this.Data.UserId);
            this.ActiveChangeLeadHero = bTemp;
            this.ActiveSignout = bTemp;
            bTemp = !(currentPlayerID == this.Data.UserId);
            this.ActiveChangePosition = bTemp;
            this.ActiveKickout = bTemp;
            // GuildMaster is dereferenced without a check, so it must be set, while GuildSubMaster
            // may be null. The master keeps both rights, since &= true changes nothing.
            if (currentPlayerID == GuildMaster.UserId)
            {
                this.ActiveChangePosition &= bTrue;
                this.ActiveKickout &= bTrue;
            }
            else if (GuildSubMaster != null && GuildSubMaster.UserId == currentPlayerID)
            {
                // A sub-master may kick anyone except the master and may never change positions.
                // For example, a sub-master viewing a regular member gets kick only, and viewing
                // the master gets neither.
                this.ActiveKickout &= !(this.Data.Position == CSVData.GuildPositionData.PositionType.MASTER);
                this.ActiveChangePosition = false;
            }
            else
            {
                // Ordinary members can neither kick nor change positions.
                this.ActiveKickout = false;
                this.ActiveChangePosition = false;
            }
        }

        public void ChangeLeadheroCallback()
        {
            // The member's current lead hero is looked up among the player's hirable characters by
            // table id and preselected in the picker, which offers the hired character ids.
            var hero = MainGameManager.Instance.PlayerData.GetHirableCharacterDataByTableID(this.Data.LeadHero.MetaDataId);
            var selecteds = new System.Collections.Generic.List<int>();
            selecteds.Add(hero.Id);
            var dialogData = new DialogDataOrganizeParty(LanguageManagerExtension.ToLocalized("guild_change_lead_hero", string.Empty), string.Empty, true, 1, MainGameManager.Instance.PlayerData.GetHiredHirableCharacterIds(), selecteds, (heroes) => 
            {
                // Only the first chosen hero is sent. Both callbacks broadcast UpdatedGuildMember,
                // but only the first also closes this dialog.
                GuildService.ChangeGuildMemberLeadHero(this.Data.UserId, heroes[0], 
                    () => 
                    {
                        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdatedGuildMember);
                        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildSignupMemberDetail);
                    }, 
                    () => 
                    {
                        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdatedGuildMember);
                    });
            });

            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        public void SignoutGuildCallback()
        {
            var title = LanguageManagerExtension.ToLocalized("guild_signout_title", string.Empty);
            var desc = LanguageManagerExtension.ToLocalized("guild_signout_desc", string.Empty);
            var confirmData = new DialogDataConfirm(title, desc, () => 
            {
                // Leaving happens only after the player confirms, and this dialog is not closed
                // here.
                GuildService.SignoutGuild();
            }, null);

            Singleton.Normal<DialogManager>.Instance.PushFirst(confirmData);
        }

        public void ChangePositionCallback()
        {
            var dialogData = new DialogDataGuildChangePosition(this.Member);
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        public void KickoutCallback()
        {
            var title = LanguageManagerExtension.ToLocalized("guild_kickout_title", string.Empty);
            var desc = LanguageManagerExtension.ToLocalized("guild_kickout_desc", string.Empty);
            var confirmData = new DialogDataConfirm(title, desc, () => 
            {
                // The kick runs only after confirmation, and the detail dialog is closed from the
                // service callback.
                GuildService.KickoutMember(this.Data.UserId, () =>
                {
                    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildSignupMemberDetail);
                });
            }, string.Empty);

            Singleton.Normal<DialogManager>.Instance.PushFirst(confirmData);
        }

        public void CloseCallback()
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildSignupMemberDetail);
        }
    }
}
