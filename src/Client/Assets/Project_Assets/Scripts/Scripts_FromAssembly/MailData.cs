using System;

// A mail of the mail box (mailbox list: result[]). MailRewardID is the mail's id, the one its reward is claimed with.
public class MailData
{
	// The mail_type the server sends, upper-cased. It tells how the title, content and params are read (DialogControllerMailDetail).
	public enum Type
	{
		STR,
		STRKEY,
		STAGE,
		ADMIN,
		TEST,
		EVENT,
		ATTEND,
		COUPON,
		LEAGUE,
		SHOP,
		RECOMMEND,
	}

	public string TitleText { get; set; }

	public string MailContent { get; set; }

	// The day it was sent, "yyyy-MM-dd" in local time.
	public string SendDate { get; set; }

	public ulong MailRewardID { get; set; }

	/// <summary>
	/// Sets how TitleText, MailContent and Params are read; see Type.
	/// </summary>
	public Type MailType { get; set; }

	// The mail's params, as the server's strings; none when it sends none.
	public object[] Params { get; set; } = new object[0];

	/// <summary>
	/// Kept as a DateTime, unlike SendDate's text.
	/// </summary>
	public DateTime ExpireDate { get; set; }
}
