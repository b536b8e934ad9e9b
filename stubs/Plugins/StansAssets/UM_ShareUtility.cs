// Stand-in for Stan's Assets Ultimate Mobile sharing: UM_ShareUtility. Nothing is sent or shown; the mails and media
// it is asked to share are recorded.
using System.Collections.Generic;
using UnityEngine;

public static class UM_ShareUtility
{
	/// <summary>One SendMail call as it was asked.</summary>
	public sealed class Mail
	{
		public string Subject;
		public string Body;
		public string Recipients;
	}

	/// <summary>One ShareMedia call as it was asked.</summary>
	public sealed class Media
	{
		public string Caption;
		public string Message;
		public Texture2D Texture;
	}

	public static readonly List<Mail> Mails = new List<Mail>();

	public static readonly List<Media> SharedMedia = new List<Media>();

	public static void SendMail(string subject, string body, string recipients)
	{
		Mails.Add(new Mail { Subject = subject, Body = body, Recipients = recipients });
	}

	public static void ShareMedia(string caption, string message, Texture2D texture)
	{
		SharedMedia.Add(new Media { Caption = caption, Message = message, Texture = texture });
	}
}
