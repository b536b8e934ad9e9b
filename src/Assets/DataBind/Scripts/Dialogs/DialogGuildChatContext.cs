/*
 * Backs the guild chat dialog. It fetches messages, merges them into a bound collection trimmed to
 * the newest 50, and sends new messages. lastChatDate is a cursor shared by fetch and send: each
 * request passes it, and each response replaces it. An UpdateGuild notification, observed once,
 * clears both the cursor and the list.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using Ignite.DataBind.Data;
using Slash.Unity.DataBind.Core.Data;
using System;
using System.Linq;

namespace Ignite.DataBind.Dialog
{
	public class DialogGuildChatContext : DialogContext<DialogDataGuildChat>
	{
		/// <summary>
		/// Server cursor; empty means nothing has been fetched yet for the current guild.
		/// </summary>
		private string lastChatDate;
		/// <summary>
		/// Keeps the UpdateGuild observer from being registered again each time UpdateData runs.
		/// </summary>
		private bool isInitialize;

		private Collection<Ignite.DataBind.Data.GuildChatContentContext> chats =
			new Collection<Ignite.DataBind.Data.GuildChatContentContext>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<string> inputFieldTextProperty =
			new Slash.Unity.DataBind.Core.Data.Property<string>();

		private readonly Slash.Unity.DataBind.Core.Data.Property<bool> isChatEmptyProperty =
			new Slash.Unity.DataBind.Core.Data.Property<bool>();

		public Collection<Ignite.DataBind.Data.GuildChatContentContext> Chats
		{
			get { return this.chats; }
		}

		public string InputFieldText
		{
			get { return this.inputFieldTextProperty.Value; }
			private set { this.inputFieldTextProperty.Value = value;}
		}

		public bool IsChatEmpty
		{
			get { return this.isChatEmptyProperty.Value; }
			private set { this.isChatEmptyProperty.Value = value;}
		}

		public override void UpdateData(DialogDataGuildChat data)
		{
			if (this.isInitialize == false)
			{
				this.Initialize();
			}

			this.InputFieldText = string.Empty;
			this.IsChatEmpty = this.Chats.Count <= 0;

			if (MainGameManager.Instance.PlayerData.GuildData == null)
			{
				// Guild data must exist before chat is requested, so the fetch waits for
				// GuildService.Init to finish.
				GuildService.Init(() => { GetChat(); });
			}
			else
			{
				GetChat ();
			}
		}

		private void Initialize()
		{
			this.isInitialize = true;

			Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.UpdateGuild, () =>
			{
				this.lastChatDate = string.Empty;
				this.Chats.Clear();
			});
		}

		private void GetChat()
		{
			// Any 'T' between date and time in the stored cursor is replaced by a space before it
			// is sent; null becomes an empty string.
			this.lastChatDate = ConvertSendTime(this.lastChatDate);

			APIHelper.GetGuildChatList(this.lastChatDate, 
				(json) =>
				{
					var res = json.GetObject("result");
					// A response without "result" leaves both the cursor and the list unchanged.
					if (res == null)
						return;
					
					this.lastChatDate = res.GetString("last_chat_date");

					var chattingList = res.GetArray("chatting_list");
					OnSuccessGetChat(chattingList);
				}, 
				ProcessError);
		}

		private void OnSuccessGetChat(JSONArray chattingList)
		{
			var playerId = (int)MainGameManager.Instance.PlayerData.PlayerID;
			foreach (var item in chattingList)
			{
				var memberId = (int)item.Obj.GetNumber("member_id");
				var date = DateTime.Parse(item.Obj.GetString("date"));
				var content = item.Obj.GetString("content");
				content = StringFormatter.ToViewType(content);

				// The false flag marks a server message, unlike the dummy entries that SendChat
				// adds.
				var chatContentContext = new GuildChatContentContext(memberId, date, content, false);
				this.Chats.Add(chatContentContext);
			}

			// Keeps only non-dummy entries whose member data resolved, so locally added sends are
			// discarded once a response is merged.
			List<GuildChatContentContext> list = this.Chats.Where(data => !data.IsDummy).Where(data => data.MemberData != null).ToList();
			// Counted before sorting: with 63 entries remove is 13, and after the ascending sort
			// by send time the 13 oldest go. With 50 or fewer, remove is zero or negative and the
			// loop does nothing.
			var remove = list.Count - 50;
			list = list.OrderBy(data => data.SendTime).ToList();
			for (int i = 0; i < remove; i++)
			{
				list.RemoveAt(0);
			}

			this.Chats.Clear();
			foreach (var data in list)
			{
				this.Chats.Add(data);
			}

			this.IsChatEmpty = this.Chats.Count <= 0;
		}

		public void SendChat()
		{
			if (string.IsNullOrEmpty(this.InputFieldText))
				return;

			// The JSON-escaped text goes to the server; the dummy entry below shows the unescaped
			// input.
			var chatText = string.Copy(this.InputFieldText);
			chatText = StringFormatter.ToJsonType(chatText);

			var playerId = (int)MainGameManager.Instance.PlayerData.PlayerID;

			var sendTime = DateTime.MinValue;
			var lastData = this.Chats.Where(data => !data.IsDummy).LastOrDefault();
			if (lastData != null)
				sendTime = lastData.SendTime;

			this.lastChatDate = ConvertSendTime(this.lastChatDate);

			APIHelper.UpdateGuildChat(this.lastChatDate, chatText, OnSuccessSendChat, ProcessError);

			// This dummy entry shows the text at once, until the next merged response replaces it
			// with the server's copy.
			var chatContentContext = new GuildChatContentContext((int)MainGameManager.Instance.PlayerData.PlayerID, DateTime.Now, string.Copy(this.InputFieldText), true);
			this.Chats.Add(chatContentContext);

			this.InputFieldText = string.Empty;
		}

		private void OnSuccessSendChat(JSONObject json)
		{
			var res = json.GetObject("result");

			this.lastChatDate = res.GetString("last_chat_date");

			var chattingList = res.GetArray("chatting_list");
			OnSuccessGetChat(chattingList);
		}

		private string ContentToJsonType(string content)
		{
			return content.Replace("\"", "\\\"");
		}

		private string ContentToViewType(string content)
		{
			return content.Replace("\\\"", "\"");
		}

		private string ConvertSendTime(string timeText)
		{
			var str = timeText;

			if (string.IsNullOrEmpty(str))
			{
				str = string.Empty;
			}
			else
			{
				str = str.Replace ('T', ' ');
			}

			return str;
		}
			
		public void CloseButtonCallback()
		{
			UISoundController.Play(UISoundType.Button);
			Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildChat);
		}

		private void ProcessError(JSONObject json)
		{
			var res = json.GetObject("result");
			var error = res.GetString("error");

			// Any API error closes the chat dialog; an alert appears only when the server supplied
			// an error key.
			Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.GuildChat);
			if (!string.IsNullOrEmpty(error))
			{
				var data = new DialogDataFadeAlert(error.ToLocalized(), null, 1.5f);
				Singleton.Normal<DialogManager>.Instance.PushFirst(data);	
			}

			//길드 정보 갱신
			MainGameManager.Instance.PlayerData.UpdateGuild(null);
		}
	}
}
