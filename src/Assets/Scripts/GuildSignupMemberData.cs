/*
 * A guild member with position, accrued guild points, signup and attendance data. Attendance is
 * judged against a daily renewal time, read once from a CSV constant and cached.
 * AttendRenewaledTime is the most recent renewal boundary, and AttendRenewalTime is the next one.
 * TodayAttend is set when the last attendance falls after the most recent boundary. Members built
 * from an applicant start as GENERAL with no attendance.
 */
using Ignite.DataBind;
using Ignite.DataBind.Data;
using System;

using static CSVData;

using Boomlagoon.JSON;

public class GuildSignupMemberData : GuildMemberDataBase
{
	public static DateTime AttendRenewaledTime		// 출석체크 시간 일
	{
		get
		{
			if (attendRenewalTextData == null)
				attendRenewalTextData = Singleton.Normal<CSVData>.Instance.GetConstantValue<string>("guild_attend_renewal_time");

			// Parsing a string that holds only a time gives that time on the current date.
			DateTime renewalTime = DateTime.Parse(attendRenewalTextData);
			DateTime renewaledTime	= renewalTime.AddDays(-1);

			DateTime now = ServerTime.RealtimeNow;

			// Example: with a renewal time of 05:00, at 03:00 today's 05:00 has not yet come, so
			// yesterday's 05:00 is returned; at 06:00, today's 05:00 is returned.
			if( now < renewalTime )
				return renewaledTime;

			return renewalTime;
		}
	}

	public static DateTime AttendRenewalTime		// 출석체크 시간 일
	{
		get
		{
			if (attendRenewalTextData == null)
				attendRenewalTextData = Singleton.Normal<CSVData>.Instance.GetConstantValue<string>("guild_attend_renewal_time");

			DateTime renewalTime = DateTime.Parse(attendRenewalTextData);
			DateTime renewaledTime = renewalTime.AddDays(-1);

			DateTime now = ServerTime.RealtimeNow;

			// This is the boundary after AttendRenewaledTime, one day later. In the 05:00 example,
			// that is today's 05:00 before it passes and tomorrow's 05:00 after.
			if (now < renewalTime)
				return renewaledTime.AddDays(1);

			return renewalTime.AddDays(1);
		}
	}

	public GuildSignupMemberData(JSONObject json)
	: base(json)
	{
		this.Position = (GuildPositionData.PositionType)(int)json.GetNumber ("position");
		this.AccrueGuildPoint = json.GetNumber("accrue_guild_point");
        this.SignupDate = DateTime.Parse(json.GetString("joinin_date"));

        string lastAttendDateText = json.GetString( "last_attend_date" );
        // A missing attendance date is replaced by DateTime.Now before it is compared with the
        // renewal boundary.
        if (lastAttendDateText == null)
		{
            LastAttendDate = DateTime.Now;
        }
		else
		{
            LastAttendDate = DateTime.Parse( json.GetString( "last_attend_date" ) );
        }
        this.IsGetAttendReward = json.GetBoolean("is_get_attend_reward");
        CheckTodayAttend();
    }

	protected GuildSignupMemberData(int userId, string nickName, double accrueRuneStone, LeadHeroData leadHero)
	: base(userId, nickName, accrueRuneStone, leadHero)
	{
		this.Position = GuildPositionData.PositionType.GENERAL;
		this.AccrueGuildPoint = 0;
		this.SignupDate = ServerTime.RealtimeNow;
		// MinValue is earlier than any boundary, so a converted applicant never counts as attended
		// today.
		this.LastAttendDate = DateTime.MinValue;
		this.IsGetAttendReward = false;

		TodayAttend = false;
	}

	public GuildPositionData.PositionType	Position				{ get; private set; }
	public double							AccrueGuildPoint		{ get; private set; }
	public DateTime							SignupDate				{ get; private set; }
	public DateTime							LastAttendDate			{ get; private set; }
	public bool								IsGetAttendReward		{ get; private set; }
	public bool								TodayAttend				{ get; private set; }
	
	private void CheckTodayAttend()
	{
		// The check is strict, so an attendance exactly at the boundary belongs to the previous
		// day.
		TodayAttend = ( LastAttendDate > AttendRenewaledTime ); // 최근접속이 갱신시간 보다 뒤인가	
	}

	public void ChangePosition(GuildPositionData.PositionType type)
	{
		Position = type;
	}

	public void GetAttendReward()
	{
        // Clears the reward flag after the reward has been collected.
        IsGetAttendReward = false;
    }

	public static GuildSignupMemberData ConvertByJoininMemberData (GuildJoininMemberData data)
	{
		GuildSignupMemberData member = new GuildSignupMemberData (data.UserId, data.NickName, data.AccrueRuneStone, data.LeadHero);

		return member;
	}

	/// <summary>
	/// Cached text of the renewal-time constant; it is loaded by whichever property is read first.
	/// </summary>
	static string attendRenewalTextData = null;
}
