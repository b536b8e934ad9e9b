using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The quest tab, offline gold, the reward popup, attendance, achievements and missions, and the mailbox.</summary>
	public class QuestMailTests
	{
		const string Quests = "Main/Canvas/QuestTab/_scrollRect/content/";

		/// <summary>
		/// The client's copy of the player. The tests check the server's copy (the state they edit)
		/// beside it, as the two can differ.
		/// </summary>
		static PlayerData Data { get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; } }

		static void Tap(string path) { Player.Program.Tap(path); }

		static bool Shown(string path) { return GameObject.Find(path) != null; }

		/// <summary>A new player whose stored balances are set, signed in again with them; the battle held still
		/// (the quests run on the real-time clock).</summary>
		static GameServer.PlayerState SignIn(GameServer.Server server, double gold, double gem)
		{
			// The first start makes the player on the server, so there is a record to edit. The
			// second start, on the same device, signs that player in again and loads the edited
			// balances.
			var device = Boot.Game();
			var state = server.Players.All.Single();
			state.Currencies["gold"] = gold;
			state.Currencies["gem"] = gem;
			Boot.Game(device);
			Time.timeScale = 0;
			return state;
		}

		/// <summary>
		/// Single throws when no quest, or more than one, has the id, so a wrong id fails the test
		/// at the lookup.
		/// </summary>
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
				// The payout is awaited by its effect: the first rise above the balance left after
				// the open cost.
				Assert.True(Boot.Until(() => Data.Gold > gold - 10, 5));
				// Exactly one Output is paid, so a run paid twice fails here.
				Assert.Equal(gold - 10 + Quest(1).Output, Data.Gold);
				gold = Data.Gold;
				Tap(Quests + "1/_questBtn");
				Assert.True(Boot.Until(() => Data.Gold > gold, 5));
				Assert.Equal(gold + Quest(1).Output, Data.Gold);

				// the second quest opens for its open cost, then levels up by 1 and (its x10 button shown after a third
				// tap) by 10 for what they cost
				gold = Data.Gold;
				// Opening the second quest costs 150 gold, against 10 for the first.
				Tap(Quests + "2/_questUpgradeBtn");
				Assert.Equal(gold - 150, Data.Gold);
				// This level-up isn't measured; it is the tap after which the x10 button appears.
				Tap(Quests + "2/_questUpgradeBtn");
				gold = Data.Gold;
				// The cost is read before the tap, because the level-up changes it.
				var cost = Quest(2).LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.ONE];
				Tap(Quests + "2/_questUpgradeBtn");
				Assert.Equal(gold - cost, Data.Gold);
				gold = Data.Gold;
				cost = Quest(2).LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.TEN];
				Tap(Quests + "2/_questUpgradeBtnTen");
				Assert.Equal(gold - cost, Data.Gold);
				// Level 1 on opening, then +1, +1 and +10, makes 13.
				Assert.Equal(13, ((PlayerData.OpenedQuest)Quest(2)).Level);
				Assert.Equal("Lv. 13", Boot.Text(Quests + "2/LevelText"));

				// gold automates the first quest; gems, confirmed, the second
				gold = Data.Gold;
				Tap("Main/Canvas/QuestTab/_autoGoldBtn");
				Assert.Equal(PlayerData.Quest.STATE.AUTO, Quest(1).State);
				Assert.Equal(gold - 500, Data.Gold);
				Tap("Main/Canvas/QuestTab/_autoGemBtn");
				// Of the 100 gems, 50 are asked, so 50 are left on both server and client.
				Assert.Equal("50", Boot.Text("Main/Canvas/DialogConfirmCost/CostText"));
				Tap("Main/Canvas/DialogConfirmCost/OkButton");
				// This is waited for, as the gem automation goes through the server's reply.
				Assert.True(Boot.Until(() => Quest(2).State == PlayerData.Quest.STATE.AUTO, 10));
				Assert.Equal(50, state.Currencies["gem"]);
				Assert.Equal(50, Data.Gem);

				// a row opens its quest's details
				Tap(Quests + "2");
				Assert.True(Boot.Until(() => Shown("Main/Canvas/DialogQuestDetailPopUp"), 2));
				// The popup writes the level without the space the row has.
				Assert.Equal("Lv.13", Context("Main/Canvas/DialogQuestDetailPopUp").Quest.LevelText);

				// a tap, and once its count has run out (on the game's clock), three quick taps still show its x10 button
				Time.timeScale = 1;
				Tap(Quests + "1/_questUpgradeBtn");
				Boot.Frames(90);
				for (int i = 0; i < 3; i++) Tap(Quests + "1/_questUpgradeBtn");
				Assert.True(Shown(Quests + "1/_questUpgradeBtnTen"));
			}
		}

		[Fact]
		public void BackInTheAppTheQuestsPayTheirRunsThatEndedWhileAway()
		{
			using (var server = Boot.Server())
			{
				SignIn(server, 1000, 0);
				Tap("QuestTabButton");
				Tap(Quests + "1/_questUpgradeBtn");
				var gold = Data.Gold;
				// the run (2 seconds) stops as the player leaves and is paid on return, once
				Engine.Away(60);
				Assert.Equal(gold + Quest(1).Output, Data.Gold);
				// Frames are played after the return, so a payout repeated in them would show
				// here.
				Boot.Frames(90);
				Assert.Equal(gold + Quest(1).Output, Data.Gold);

				// automated, it pays every run that ended while away (61 seconds: 30 runs)
				Tap("Main/Canvas/QuestTab/_autoGoldBtn");
				gold = Data.Gold;
				Engine.Away(61);
				// 61 s at one run every 2 s is 30 whole runs; the half run left over is not paid.
				Assert.Equal(gold + 30 * Quest(1).Output, Data.Gold);
			}
		}

		[Fact]
		public void AfterTenMinutesAwayAtStageFiveTheQuestsOfflineGoldIsShownAndPaid()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// the player left ten minutes ago at stage 5, with the first quest at level 10 running
				// the quit time is kept to the minute ("HH:mm:SS"): the test stays within one minute of the clock
				while (System.DateTime.Now.Second > 45) System.Threading.Thread.Sleep(1000);
				var away = System.DateTime.Now.AddMinutes(-10);
				var state = server.Players.All.Single();
				state.AccrueStage = state.Stage = 5;
				// The quest lists run in parallel: index 0 of each holds the first quest's id,
				// level, automation and start time.
				state.Quest = new System.Collections.Generic.List<int> { 1 };
				state.QuestLevel = new System.Collections.Generic.List<int> { 10 };
				state.QuestAuto = new System.Collections.Generic.List<bool> { false };
				// The quest started ten minutes ago, so its 2-second run has long ended by the
				// sign-in.
				state.QuestStartTime = new System.Collections.Generic.List<string> { away.ToString("yyyy-MM-dd HH:mm:ss") };
				// This is kept in UTC, while the quest start and the quit time are local-time
				// strings.
				state.LastTime = away.ToUniversalTime();
				var gold = state.Currencies["gold"];
				Boot.Start(null, device);
				PlayerPrefs.SetString("last_quittime", away.ToString("yyyy-MM-dd HH:mm:SS"));
				// Save writes the quit time to disk before the sign-in below reads it.
				PlayerPrefs.Save();

				Boot.Game(device);
				const string Popup = "Main/Canvas/DialogOfflineSituationPopup/";
				Assert.True(Boot.Until(() => Shown(Popup + "Description"), 5));
				// ten minutes of the quest's income (level 10: 5 + 9 x 2 gold every 2 seconds), and its one run that ended
				Assert.Equal("Your heroes kept fighting for 10m while you were away.", Boot.Text(Popup + "Description"));
				// 600 s at one run every 2 s is 300 runs of 23 gold (5 + 9 x 2), which is 6900,
				// shown as "6.9K".
				Assert.Equal("6.9K", Boot.Text(Popup + "BattleGoldText"));
				// The single run that ended while away pays its 23 on its own.
				Assert.Equal("23", Boot.Text(Popup + "QuestGoldText"));
				// Both amounts are already paid on sign-in, before the popup is closed.
				Assert.Equal(gold + 6900 + 23, Data.Gold);
				Tap(Popup + "ConfirmButtonCallBack");
				Assert.False(Shown(Popup + "Description"));
			}
		}

		[Fact]
		public void TheDailyAttendanceShowsTheMonthOnceADayAndItsRewardComesByMail()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// past stage 5 the startup popups come at once
				var state = server.Players.All.Single();
				state.HighestStage = 5;
				Boot.Game(device);

				const string Attendance = "Main/Canvas/DialogDailyAttendance/";
				Assert.True(Boot.Play(() => Shown(Attendance + "Monthly/Day1"), 10));
				// The popup comes with day 1 already counted on the server.
				Assert.Equal(1, state.AttendDay);
				Assert.Equal("DAY 1", Boot.Text(Attendance + "Monthly/Day1/DayCountText"));
				Assert.Equal("10", Boot.Text(Attendance + "Monthly/Day1/DailyRewardAmountText"));
				Assert.True(Shown(Attendance + "Monthly/Day1/TodaysRewardEdgePanel"));
				Assert.True(Shown(Attendance + "Monthly/Day1/RewardedItemPanel/CheckImage"));
				Assert.False(Shown(Attendance + "Monthly/Day2/RewardedItemPanel"));
				// There is one item for each day of the current month, e.g. 31 in a 31-day month.
				Assert.Equal(System.DateTime.DaysInMonth(System.DateTime.Now.Year, System.DateTime.Now.Month),
					GameObject.Find(Attendance + "Monthly").GetComponentsInChildren<DailyRewardListItem>().Length);
				Tap(Attendance + "OnClickClose");
				Assert.False(Shown(Attendance + "Monthly"));

				// the day's reward is in the mailbox
				Tap("MailBoxButton");
				var row = "Main/Canvas/DialogMailBox/MailListScroll/content/MailBoxListItem/";
				Assert.True(Boot.Until(() => Shown(row + "TitleText"), 10));
				Assert.Equal("Attendance reward " + System.DateTime.Now.Month + "/1", Boot.Text(row + "TitleText"));
				Tap(row + "OpenButton");
				Assert.Equal("Gem 10", Boot.Text("Main/Canvas/DialogMailDetail/Contents"));
				Tap("Main/Canvas/DialogMailDetail/GetRewardButton");
				// This is waited for, as the claim goes through the server.
				Assert.True(Boot.Until(() => Data.Gem == 10, 10));
				Tap("Main/Canvas/DialogMailBox/OnClickCloseBtn");

				// the options' Daily Reward button shows it again
				Tap("OptionButton");
				Tap("Main/Canvas/DialogOption/OnClickAttendanceReward");
				Assert.True(Shown(Attendance + "Monthly/Day1"));

				// a sign-in again the same day counts no day more, and the popup doesn't come again
				Boot.Game(device);
				// The popup doesn't appear within 5 seconds of play.
				Assert.False(Boot.Play(() => Shown(Attendance + "Monthly"), 5));
				Assert.Equal(1, state.AttendDay);
				// The day's mail was claimed above, and no new one is sent.
				Assert.Empty(state.Mails);
			}
		}

		const string Achievements = "Main/Canvas/DialogAchievement/";
		const string Reward = "Main/Canvas/DialogReward/";

		[Fact]
		public void AMissionAndAnAchievementReachedPayTheirRewardAndMoveOn()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// the player cleared stage 5 and went on an adventure today
				var state = server.Players.All.Single();
				state.HighestStage = 5;
				// Mission 1 is at progress 1, shown as 1/1: its first goal is reached.
				state.Missions["1"] = 1;
				Boot.Game(device);

				Tap("AchievementButton");
				var mission = Achievements + "DailyMissionScroll/content/MissionListItem/";
				Assert.True(Boot.Until(() => Boot.Text(mission + "ProgressText") == "1/1", 10));
				Tap(mission + "RewardButton");
				// After the reward the mission moves on to its next goal, 3.
				Assert.True(Boot.Until(() => Boot.Text(mission + "ProgressText") == "1/3", 10));
				Assert.Equal(10, state.Currencies["gem"]);
				Assert.Equal(10, Data.Gem);
				Assert.Equal("10", Boot.Text(Reward + "CountText"));
				Assert.Contains(1, state.TakenMissions);

				Tap(Achievements + "AchievementToggle");
				var achievement = Achievements + "AchievementScroll/content/AchievementListItem/";
				// HighestStage 5 meets this achievement's first goal (5/5); the next goal is 10.
				Assert.Equal("5/5", Boot.Text(achievement + "ProgressText"));
				Tap(achievement + "RewardButton");
				Assert.True(Boot.Until(() => Boot.Text(achievement + "ProgressText") == "5/10", 10));
				// 10 gems from the mission and 10 from the achievement make 20.
				Assert.Equal(20, state.Currencies["gem"]);
				Assert.Equal(20, Data.Gem);
				Assert.Contains(1, state.CompletedAchievements);
			}
		}

		/// <summary>A mail the server sent to the player, for the reward of the name (reward.csv); the first one takes the
		/// place of the day's attendance mail.</summary>
		static void Send(GameServer.Server server, string title, string reward, bool first = false)
		{
			var now = System.DateTime.UtcNow;
			// Clearing the list drops the attendance mail the first start sent, so only the mails
			// sent here are listed.
			if (first) server.Players.All.Single().Mails.Clear();
			// Each mail takes a fresh id from the server and expires a week after it is made.
			server.Players.All.Single().Mails.Add(new GameServer.MailState
			{
				Id = server.Players.NextId(), Type = "admin", Title = title, Content = title + "!", Reward = reward, Created = now, Expire = now.AddDays(7),
			});
		}

		static int MailRows()
		{
			// Only rows active in the hierarchy count, so a claimed row that is hidden drops out.
			return Object.FindObjectsOfType<MailBoxListItem>().Count(r => r.gameObject.activeInHierarchy);
		}

		[Fact]
		public void MailIsListedOpenedAndClaimedOneByOneOrAll()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				Send(server, "Welcome", "reward_gem_50", true);
				Send(server, "Sorry", "reward_rune_stone_10");
				Send(server, "Thanks", "reward_gem_10");
				Boot.Game(device);
				var state = server.Players.All.Single();
				Assert.True(Shown("Main/Canvas/TopNavigation/MailBoxNewImage"));

				Tap("MailBoxButton");
				const string Rows = "Main/Canvas/DialogMailBox/MailListScroll/content/";
				Assert.True(Boot.Until(() => Boot.Text(Rows + "MailBoxListItem/TitleText") == "Welcome", 10));
				Assert.False(Shown("Main/Canvas/TopNavigation/MailBoxNewImage"));
				Assert.Equal(3, MailRows());
				// the second row (a copy of the first, made after the mailbox woke up) opens its mail, which is claimed
				Object.FindObjectsOfType<MailBoxListItem>().Single(r => r.TitleText.text == "Sorry").OpenButton.onClick.Invoke();
				Assert.Equal("Sorry!", Boot.Text("Main/Canvas/DialogMailDetail/Contents"));
				Tap("Main/Canvas/DialogMailDetail/GetRewardButton");
				Assert.True(Boot.Until(() => Data.RuneStone == 10, 10));
				Assert.Equal(10, state.Currencies["rune_stone"]);
				Assert.Equal("10", Boot.Text(Reward + "CountText"));
				Assert.Equal(2, MailRows());

				Tap("Main/Canvas/DialogMailBox/RecieveAllButton");
				// Receive-all pays 50 + 10 gems; the rune stones were claimed before.
				Assert.True(Boot.Until(() => Data.Gem == 60, 10));
				Assert.Equal(60, state.Currencies["gem"]);
				Assert.Empty(state.Mails);
				Assert.Equal(0, MailRows());
				// the second reward popup waits behind the first, then stays its whole showing time
				Assert.Equal("Rune Stone", Boot.Text(Reward + "NameText"));
				// The first popup stays its showing time, so the second comes within that time and
				// one second more.
				Assert.True(Boot.Until(() => Boot.Text(Reward + "NameText") == "Gem", ConstantValue.MailRewardShowingTime + 1));
				Assert.False(Boot.Until(() => !Shown(Reward + "CountText"), ConstantValue.MailRewardShowingTime - 0.5f));
			}
		}

		[Fact]
		public void TheRewardPopupShowsEachRewardInTurnAndClosesItself()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// This reward has two entries: 20 gems and honor coins.
				Send(server, "League", "reward_league_rank_1_0", true);
				Boot.Game(device);
				Tap("MailBoxButton");
				Assert.True(Boot.Until(() => Shown("Main/Canvas/DialogMailBox/MailListScroll/content/MailBoxListItem"), 10));
				Tap("Main/Canvas/DialogMailBox/RecieveAllButton");
				Assert.True(Boot.Until(() => Shown(Reward + "CountText"), 10));
				Assert.Equal("1 / 2", Boot.Text(Reward + "RewardNumText"));
				Assert.Equal("Gem", Boot.Text(Reward + "NameText"));
				Assert.Equal("20", Boot.Text(Reward + "CountText"));
				// Next, two seconds on, starts the showing time again: the second entry stays its whole time
				Boot.Play(() => false, 2);
				Tap(Reward + "OnClickNextBtn");
				Assert.Equal("2 / 2", Boot.Text(Reward + "RewardNumText"));
				Assert.Equal("Honor Coin", Boot.Text(Reward + "NameText"));
				Assert.False(Boot.Play(() => !Shown(Reward + "CountText"), ConstantValue.MailRewardShowingTime - 0.5f));
				// it closes by itself after its showing time (the game's time: a tutorial that comes up is tapped through)
				Assert.True(Boot.Play(() => !Shown(Reward + "CountText"), 1));
			}
		}

		[Fact]
		public void TheGoldenGooseRaisesQuestIncomeOnlineAndOfflineAndLowersLevelUpCosts()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// the player owns the golden goose (quest gold +10%, quest level-up cost -5%) and left ten minutes ago at
				// stage 5 with the first quest at level 10, not running
				// the quit time is kept to the minute ("HH:mm:SS"): the test stays within one minute of the clock
				while (System.DateTime.Now.Second > 45) System.Threading.Thread.Sleep(1000);
				var away = System.DateTime.Now.AddMinutes(-10);
				var state = server.Players.All.Single();
				state.Artifacts.Add(new GameServer.ArtifactState { Id = server.Players.NextId(), MetadataId = 1, Level = 1, Options = new System.Collections.Generic.List<int> { 101, 102 } });
				state.AccrueStage = state.Stage = 5;
				state.Quest = new System.Collections.Generic.List<int> { 1 };
				state.QuestLevel = new System.Collections.Generic.List<int> { 10 };
				state.QuestAuto = new System.Collections.Generic.List<bool> { false };
				state.QuestStartTime = new System.Collections.Generic.List<string> { System.DateTime.MaxValue.ToString("yyyy-MM-dd HH:mm:ss") };
				state.LastTime = away.ToUniversalTime();
				state.Currencies["gold"] = 100000;
				Boot.Start(null, device);
				PlayerPrefs.SetString("last_quittime", away.ToString("yyyy-MM-dd HH:mm:SS"));
				PlayerPrefs.Save();
				Boot.Game(device);
				Time.timeScale = 0;

				// offline: ten minutes of the quest's income (5 + 9 x 2 gold every 2 seconds) and 10% more
				Assert.True(Boot.Until(() => Shown("Main/Canvas/DialogOfflineSituationPopup/BattleGoldText"), 5));
				Assert.Equal("7.59K", Boot.Text("Main/Canvas/DialogOfflineSituationPopup/BattleGoldText"));
				Assert.Equal(100000 + 7590, Data.Gold, 2);

				// online: a run pays 10% more, and the level-ups cost 5% less (10 gold x 1.07^9 for the next level)
				Tap("QuestTabButton");
				var gold = Data.Gold;
				Tap(Quests + "1/_questBtn");
				Assert.True(Boot.Until(() => Data.Gold > gold, 5));
				Assert.Equal(gold + 23 * 1.1, Data.Gold, 3);
				Assert.Equal(10 * System.Math.Pow(1.07, 9) * 0.95, Quest(1).LevelUpCost[(int)PlayerData.Quest.LEVEL_UP_STEP.ONE], 3);
				Tap(Quests + "1");
				Assert.Equal("10% up", Context("Main/Canvas/DialogQuestDetailPopUp").EarnGoldBuffText);
				Assert.Equal("5% down", Context("Main/Canvas/DialogQuestDetailPopUp").LevelUpCostBuffText);
			}
		}

		[Fact]
		public void TheServerRefusesAMissionTakenTwiceAnAchievementNotReachedAndAnAutoQuestWithoutTheGems()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var state = server.Players.All.Single();
				state.Missions["1"] = 1;
				Boot.Game(device);

				var replies = new System.Collections.Generic.List<string>();
				System.Action<Boomlagoon.JSON.JSONObject> ok = json => replies.Add("ok");
				// The refusal's code goes into the reply, so each refusal's reason is checked.
				System.Action<Boomlagoon.JSON.JSONObject> refused = json => replies.Add("refused " + json.GetNumber("code"));
				APIHelper.MissionGetReward(1, ok, refused);
				APIHelper.MissionGetReward(1, ok, refused);
				APIHelper.AcheivementRegister(1, ok, refused);
				APIHelper.QuestAutoUpgrade(20, ok, refused);
				// The replies are compared in the order the calls were made.
				Assert.True(Boot.Until(() => replies.Count == 4, 10));
				Assert.Equal(new[] { "ok", "refused " + GameServer.Api.NotMeetingTheRequirements, "refused " + GameServer.Api.NotMeetingTheRequirements,
					"refused " + GameServer.Api.NotEnoughGem }, replies);
				// Only the first mission reward reached the balance.
				Assert.Equal(10, state.Currencies["gem"]);
				Assert.Empty(state.CompletedAchievements);
			}
		}

		static Ignite.DataBind.Dialog.DialogQuestDetailContext Context(string path)
		{
			// The cast throws when the popup's context is of another type.
			return (Ignite.DataBind.Dialog.DialogQuestDetailContext)GameObject.Find(path).GetComponent<Slash.Unity.DataBind.Core.Presentation.ContextHolder>().Context;
		}
	}
}
