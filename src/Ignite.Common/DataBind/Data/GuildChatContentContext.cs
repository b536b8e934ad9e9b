/*
 * Builds the bindable view of one guild chat line. The text, send time and dummy flag are stored
 * as given. The sender is then looked up among the player's guild signup members to build a
 * coloured author header. When the sender matches no signup member, Author is left unset and
 * MemberData stays null.
 */
namespace Ignite.DataBind.Data
{
    using System;
    using System.Linq;
    using Singleton;
    using Slash.Unity.DataBind.Core.Data;
    using Data = Slash.Unity.DataBind.Core.Data;

    public class GuildChatContentContext : Context
    {
        private readonly Property<string> authorProperty = new Property<string>();

        public string Author
        {
            get { return this.authorProperty.Value; }
            private set { this.authorProperty.Value = value; }
        }

        private readonly Property<string> contentProperty = new Property<string>();

        public string Content
        {
            get { return this.contentProperty.Value; }
            private set { this.contentProperty.Value = value; }
        }

        public int MemberId { get; private set; }

        public GuildSignupMemberData MemberData { get; private set; }

        public DateTime SendTime { get; private set; }

        public bool IsDummy { get; private set; }

        public GuildChatContentContext(int memberId, DateTime time, string content, bool isDummy = false)
        {
            this.Content = content;
            this.SendTime = time;
            this.IsDummy = isDummy;

            var myMemberId = memberId;
            // Matches on UserId against the signup list held in player data. FirstOrDefault gives
            // null when no entry matches, and the check below turns that into an early return.
            var memberData = MainGameManager.Instance.PlayerData.GuildSignupMemberDatas.FirstOrDefault(data => data.UserId == memberId);
            this.MemberData = memberData;
            
            if (this.MemberData == null)
            {
                return;
            }
            
            var position = Singleton.Normal<CSVData>.Instance.GetGuildPositionName(this.MemberData.Position);
            var name = this.MemberData.NickName;
            // SendTime is converted to local time before it is subtracted from the local clock.
            // ToLocalTime treats a DateTime of unspecified kind as UTC.
            var timeAgo = StringFormatter.FormatTimeAgo(DateTime.Now - this.SendTime.ToLocalTime());
            var result = string.Format("[{0}] {1} ({2})", position, name, timeAgo);

            // The header reads "[position] nickname (elapsed)". It is wrapped in a yellow
            // rich-text color tag when the sender id equals the local player's id, and in #a8d08c
            // for everyone else.
            if (myMemberId == (int)MainGameManager.Instance.PlayerData.PlayerID)
            {
                this.Author = string.Format("<color=yellow>{0}</color>", result);
            }
            else
            {
                this.Author = string.Format("<color=#a8d08c>{0}</color>", result);
            }
        }
    }
}
