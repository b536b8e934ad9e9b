/*
 * Parses a guild from server JSON into read-only properties and keeps them up to date as the guild
 * changes. The member list is not stored here: Members and the member methods work on the shared
 * PlayerData.GuildSignupMemberDatas list. After each add or remove, MemberCount is changed by one
 * and the list is re-sorted. The notice and introduction texts pass through
 * StringFormatter.ToViewType both at parse time and in Modify. The guild mark is one
 * comma-separated string that RefreshMark splits into icon, background and two color fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Boomlagoon.JSON;
using static CSVData;

public class GuildData
{
	/// <summary>
	/// This is an alias for the player's shared member list, so changes through it are seen by
	/// every other user of PlayerData.
	/// </summary>
	private List<GuildSignupMemberData> Members { get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildSignupMemberDatas; } }

    public GuildData(JSONObject guild)
    {
        this.Id = (int)guild.GetNumber("id");
        this.MasterId = (int)guild.GetNumber("master_id");
        this.MasterNickName = guild.GetString("master_nickname");
        this.Name = guild.GetString("name");
        this.Level = (int)guild.GetNumber("level");
        this.JoinConditionStage = (int)guild.GetNumber("join_condition");
        this.JoinApprove = guild.GetBoolean("join_approve");

        this.AccrueExp = guild.GetNumber("exp");
        this.GuildPoint = guild.GetNumber("guild_point");
		this.AccrueGuildPoint = guild.GetNumber("accrue_guild_point");
        this.IntroductionText = guild.GetString("intro_text");
        this.NoticeText = guild.GetString("notice_text");
        this.MemberCount = (int)guild.GetNumber("member_count");

		// DB에 \n 스타일로 저장되어 UI에서는 잘 표시되지 않음. 따라서 ToViewType 함수 호출.
		if (NoticeText != null)
			NoticeText = StringFormatter.ToViewType (NoticeText);

		if (IntroductionText != null)
			IntroductionText = StringFormatter.ToViewType (IntroductionText);

		// The JSON number is cast to int before it is wrapped as nullable.
		System.Nullable<int> rank = (int)guild.GetNumber ("ranking");
		if (rank == null)
			Ranking = -1;
		else
			Ranking = rank.Value;

		string guildMark = guild.GetString("mark");
		RefreshMark( guildMark );

        JoininIds = new List<int>();
        foreach(var joinInId in guild.GetArray("joinin_ids"))
        {
            JoininIds.Add((int)joinInId.Number);
        }
    }

	public int Id { get; private set; }
	public string Name { get; private set; }
	public int Level { get; private set; }
	public int MasterId { get; private set; }
	public string MasterNickName { get; private set; }
	public int IconId { get; private set; }
	public int BackgroundId { get; private set; }
	public string IconColor { get; private set; }
	public string ShadowColor { get; private set; }
	public int MemberCount { get; private set; }
	/// <summary>
	/// The member limit is read from the CSV constant on every access; it is not stored on the
	/// guild.
	/// </summary>
	public int MemberLimitAmount { get { return Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("guild_member_max_amount"); } }
	public bool JoinApprove { get; private set; }
	public int JoinConditionStage { get; private set; }
	public double AccrueExp { get; private set; }
	/// <summary>
	/// This gives the experience gained within the current level. For example, with AccrueExp 1500
	/// and an accrued threshold of 1000 for the level, Exp is 500.
	/// </summary>
	public double Exp { get { return AccrueExp - Singleton.Normal<CSVData>.Instance.GetGuildAccrueExpByLevel( Level ); } }
	public double GuildPoint { get; private set; }
	public double AccrueGuildPoint { get; private set; }
	public string IntroductionText	{ get; private set;	}
    public string NoticeText		{ get; private set;	}
	public int Ranking		{ get; private set;	}
    public int DailyAttendCount
	{
		get
		{
            List<GuildSignupMemberData> members = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildSignupMemberDatas;
			if( members == null ) return 0;

			// Counts the members whose TodayAttend flag is set; a null member list counts as 0.
			return members.Where((data)=>data.TodayAttend).Count();
		}
	}

	public List<int> JoininIds { get; private set; } //가입신청 유저 고유번호 리스트.

    public void UpdateMasterId()
    {
        List<GuildSignupMemberData> members = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildSignupMemberDatas;
        // The first member with MASTER position becomes the master. If there is none, MasterId
        // stays unchanged.
        GuildSignupMemberData master = members.Where( ( data ) => data.Position == GuildPositionData.PositionType.MASTER ).FirstOrDefault();
        if( master == null ) return;

        MasterId = master.UserId;
    }

    public void AddMember( GuildSignupMemberData member)
    {
        // An accepted applicant's id is removed from the join-request list before the member is
        // added, so that it does not appear in both.
        JoininIds.Remove( member.UserId );
        Members.Add( member );
        ++MemberCount;
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SortGuildSignupmemberDatas();
    }

    public void RemoveMember( GuildSignupMemberData member )
    {
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GuildSignupMemberDatas.Remove( member );
        --MemberCount;
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SortGuildSignupmemberDatas();
    }

    public void SetGuildPoint( double guildPoint )
    {
        GuildPoint = guildPoint;
    }

    public void Modify( string notice, string introduction, string guildMark, int joinCondition, bool joinApprove )
    {
        // Unlike the constructor, these texts have no null check before formatting.
        NoticeText = StringFormatter.ToViewType( notice );
        IntroductionText = StringFormatter.ToViewType( introduction );
        JoinConditionStage = joinCondition;
        JoinApprove = joinApprove;
        RefreshMark( guildMark );
    }

    /// <summary>
    /// The mark data must have at least four comma-separated parts, and the first two must be
    /// integers; otherwise indexing or int.Parse throws. For example, "3,7,ff0000,000000" gives
    /// IconId 3, BackgroundId 7, IconColor "ff0000" and ShadowColor "000000".
    /// </summary>
    void RefreshMark( string markData )
    {
        string[] marks = markData.Split( ',' );
        IconId = int.Parse( marks[0] );
        BackgroundId = int.Parse( marks[1] );
        IconColor = marks[2];
        ShadowColor = marks[3];
    }
}
