using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The quest tab, offline gold, the reward popup, attendance, achievements and missions, and the mailbox.</summary>
	public class QuestMailTests
	{
		const string Quests = "Main/Canvas/QuestTab/_scrollRect/content/";

		static PlayerData Data { get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; } }

		static void Tap(string path) { Player.Program.Tap(path); }

		static bool Shown(string path) { return GameObject.Find(path) != null; }

		/// <summary>A new player whose stored balances are set, signed in again with them; the battle held still
		/// (the quests run on the real-time clock).</summary>
		static GameServer.PlayerState SignIn(GameServer.Server server, double gold, double gem)
		{
			var device = Boot.Game();
			var state = server.Players.All.Single();
			state.Currencies["gold"] = gold;
			state.Currencies["gem"] = gem;
			Boot.Game(device);
			Time.timeScale = 0;
			return state;
		}

		static PlayerData.Quest Quest(int id) { return Data.Quests.Single(q => q.ID == id); }

		[Fact]
		public void QuestsAreCollectedLevelledAndAutomatedWithGoldAndGems()
		{
			using (var server = Boot.Server())
			{
				var state = SignIn(server, 1000000, 100);
				Tap("QuestTabButton");

				// the first quest opens for its open cost and runs: it pays its gold when its time is up; a tap runs it again
				var gold = Data.Gold;
				Tap(Quests + "1/_questUpgradeBtn");
				Assert.Equal(gold - 10, Data.Gold);
				Assert.True(Boot.Until(() => Data.Gold > gold - 10, 5));
				Assert.Equal(gold - 10 + Quest(1).Output, Data.Gold);
				gold = Data.Gold;
				Tap(Quests + "1/_questBtn");
				Assert.True(Boot.Until(() => Data.Gold > gold, 5));
				Assert.Equal(gold + Quest(1).Output, Data.Gold);

				// the second quest opens for its open cost, then levels up by 1 and (its x10 button shown after a third
				// tap) by 10 for what they cost
				gold = Data.Gold;
				Tap(Quests + "2/_questUpgradeBtn");
				Assert.Equal(gold - 150, Data.Gold);
				Tap(Quests + "2/_questUpgradeBtn");
				gold = Data.Gold;
				var cost = Quest(2).LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.ONE];
				Tap(Quests + "2/_questUpgradeBtn");
				Assert.Equal(gold - cost, Data.Gold);
				gold = Data.Gold;
				cost = Quest(2).LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.TEN];
				Tap(Quests + "2/_questUpgradeBtnTen");
				Assert.Equal(gold - cost, Data.Gold);
				Assert.Equal(13, ((PlayerData.OpenedQuest)Quest(2)).Level);
				Assert.Equal("Lv. 13", Boot.Text(Quests + "2/LevelText"));

				// gold automates the first quest; gems, confirmed, the second
				gold = Data.Gold;
				Tap("Main/Canvas/QuestTab/_autoGoldBtn");
				Assert.Equal(PlayerData.Quest.STATE.AUTO, Quest(1).State);
				Assert.Equal(gold - 500, Data.Gold);
				Tap("Main/Canvas/QuestTab/_autoGemBtn");
				Assert.Equal("50", Boot.Text("Main/Canvas/DialogConfirmCost/CostText"));
				Tap("Main/Canvas/DialogConfirmCost/OkButton");
				Assert.True(Boot.Until(() => Quest(2).State == PlayerData.Quest.STATE.AUTO, 10));
				Assert.Equal(50, state.Currencies["gem"]);
				Assert.Equal(50, Data.Gem);

				// a row opens its quest's details
				Tap(Quests + "2");
				Assert.True(Boot.Until(() => Shown("Main/Canvas/DialogQuestDetailPopUp"), 2));
				Assert.Equal("Lv.13", Context("Main/Canvas/DialogQuestDetailPopUp").Quest.LevelText);
			}
		}

		[Fact]
		public void AfterTenMinutesAwayAtStageFiveTheQuestsOfflineGoldIsShownAndPaid()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// the player left ten minutes ago at stage 5, with the first quest at level 10 running
				var away = System.DateTime.Now.AddMinutes(-10);
				var state = server.Players.All.Single();
				state.AccrueStage = state.Stage = 5;
				state.Quest = new System.Collections.Generic.List<int> { 1 };
				state.QuestLevel = new System.Collections.Generic.List<int> { 10 };
				state.QuestAuto = new System.Collections.Generic.List<bool> { false };
				state.QuestStartTime = new System.Collections.Generic.List<string> { away.ToString("yyyy-MM-dd HH:mm:ss") };
				state.LastTime = away.ToUniversalTime();
				var gold = state.Currencies["gold"];
				Boot.Start(null, device);
				PlayerPrefs.SetString("last_quittime", away.ToString("yyyy-MM-dd HH:mm:SS"));
				PlayerPrefs.Save();

				Boot.Game(device);
				const string Popup = "Main/Canvas/DialogOfflineSituationPopup/";
				Assert.True(Boot.Until(() => Shown(Popup + "Description"), 5));
				// ten minutes of the quest's income (level 10: 5 + 9 x 2 gold every 2 seconds), and its one run that ended
				Assert.Equal("Your heroes kept fighting for 10m while you were away.", Boot.Text(Popup + "Description"));
				Assert.Equal("6.9K", Boot.Text(Popup + "BattleGoldText"));
				Assert.Equal("23", Boot.Text(Popup + "QuestGoldText"));
				Assert.Equal(gold + 6900 + 23, Data.Gold);
				Tap(Popup + "ConfirmButtonCallBack");
				Assert.False(Shown(Popup + "Description"));
			}
		}

		static Ignite.DataBind.Dialog.DialogQuestDetailContext Context(string path)
		{
			return (Ignite.DataBind.Dialog.DialogQuestDetailContext)GameObject.Find(path).GetComponent<Slash.Unity.DataBind.Core.Presentation.ContextHolder>().Context;
		}
	}
}
