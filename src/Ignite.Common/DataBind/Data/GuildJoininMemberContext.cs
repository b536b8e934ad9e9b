/*
 * Binds one pending join request in the player's guild member management list. Its approve and
 * reject actions call GuildService, then invoke the refresh action supplied by the list owner,
 * whichever of the call's two callbacks fires.
 */
using Slash.Unity.DataBind.Core.Data;
using System;

namespace Ignite.DataBind.Data
{
    public class GuildJoininMemberContext : GuildMemberContextBase
    {
        #region Public Properties
        public GuildJoininMemberData Data { get; private set; }
        #endregion

        #region Local Variable
        private Action refreshAction;
        #endregion

        #region Constructors
        public GuildJoininMemberContext(GuildJoininMemberData data, Action refreshAction) : base(data)
        {
            this.Data = data;
            this.refreshAction = refreshAction;
        }
        #endregion

        #region Public Methods
        public void ApproveCallback()
        {
            var myData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildData;
            // Approval is refused locally when the player's own guild is full, for example 30
            // members against a limit of 30: a fade alert shows for 1.5 seconds and no service
            // call is made.
            if (myData.MemberCount >= myData.MemberLimitAmount)
            {
                var dialogContext = new DialogDataFadeAlert("guild_not_enough_member_slot".ToLocalized(), null, 1.5f);
                Singleton.Normal<DialogManager>.Instance.PushFirst(dialogContext);
                return;
            }

            GuildService.ApproveJoininMember(Data, () =>
            {
                refreshAction();
            }, () =>
            {
                refreshAction();
            });
        }

        public void RejectCallback()
        {
            GuildService.RejectJoininMember(Data.UserId, () =>
            {
                refreshAction();
            }, () =>
            {
                refreshAction();
            });
        }
        #endregion
    }
}
