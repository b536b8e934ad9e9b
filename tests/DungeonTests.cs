/*
 * Drives the daily dungeon with the same taps a player makes, and checks each result three ways:
 * the UI's texts and dialogs, the client's PlayerData and battle state, and the player state the
 * in-process server stores. Each test opens the server, boots a signed-in player with Boot.Game,
 * then calls OpenTab, MakeParty and Enter in that order, because entry needs the tab shown and a
 * party chosen. Boot.Change rewrites the stored player and boots the device again, so after it the
 * tab must be opened anew.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The daily dungeon: its tab (quests, tickets, party, auto entry), the caution popup, the entry (a ticket or
	/// gems), the run's HUD and the exit with its rewards.</summary>
	public class DungeonTests
	{
		const string Tab = "Main/Canvas/DungeonTab/";
		const string Caution = "Main/Canvas/DialogDungeonCaution";
		const string HeroRow = "Main/Canvas/DialogOrganizeParty/_uiHeroSelector/_scroll/content/HeroSlot/_mainButton";
		const string PartyDone = "Main/Canvas/DialogOrganizeParty/_uiHeroSelector/ConfirmButton";
		const string Stage = "Main/Canvas/StageProcessivity/ProcessivityText";

		/// <summary>
		/// These read the singletons on every access instead of caching them, so each read sees the
		/// game that Boot last restarted.
		/// </summary>
		static PlayerData Data { get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; } }

		static BattleState Battle { get { return Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentBattle(); } }

		static System.Collections.Generic.List<CharacterBase> Enemies { get { return Singleton.MonoBehaviour<BattleManager>.Instance.EnemyInstances; } }

		/// <summary>Opens the dungeon tab and closes the caution popup when it opens.</summary>
		static void OpenTab()
		{
			Player.Program.Tap("Main/Canvas/BottomNavigation/DungeonTabButton");
			Boot.Frames(2);
			// The caution opens only on the first visit of a day (see
			// TheCautionShowsTodaysPassivesOnceADay), so it is closed only when found.
			// GameObject.Find sees only active objects.
			if (GameObject.Find(Caution) != null) Player.Program.Tap(Caution + "/ConfirmButton");
			Boot.Frames(2);
		}

		/// <summary>Puts the hired hero in the dungeon party through the organize-party dialog.</summary>
		static void MakeParty()
		{
			Player.Program.Tap(Tab + "MakePartyButton");
			Boot.Frames(2);
			// HeroRow is the first slot of the selector's list, which for a new player holds its
			// one hired hero. Tapping it picks that hero, and the confirm button saves the party.
			Player.Program.Tap(HeroRow);
			Player.Program.Tap(PartyDone);
			Boot.Frames(2);
		}

		/// <summary>Taps Enter and waits for the dungeon battle.</summary>
		static void Enter()
		{
			Player.Program.Tap(Tab + "DungeonEnterButton");
			// Both the dungeon battle state and the dungeon HUD dialog must be up. The wait lasts
			// at most 30 game seconds, and runs in real time while the entry request is in flight.
			Assert.True(Boot.Until(() => Battle is BattleStateDungeon && Boot.Dialog == DialogType.Dungeon, 30));
		}

		[Fact]
		public void TheTabShowsQuestsTicketsAndPartyAndAutoEntryCountsDown()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				OpenTab();
				Assert.Equal("Reach floor 5 of today's dungeon", Boot.Text(Tab + "QuestListRect/content/QuestListRect/DescriptionText"));
				Assert.Equal("5 / 5", Boot.Text(Tab + "DungeonTicketCount"));
				Assert.Equal("MAX", Boot.Text(Tab + "DungeonTicketChargeTime"));

				// auto entry without a party waits for one; the party made, a ticket is there: the countdown runs
				Player.Program.Tap(Tab + "AutoEnterToggle");
				// The toggle is on before any party exists, so the text must not show a countdown
				// yet.
				Boot.Frames(1);
				Assert.Equal("Auto entry on", Boot.Text(Tab + "AutoEnterText"));
				MakeParty();
				// Single also proves that a new player stores exactly one hero, the one MakeParty
				// picked.
				var hero = server.Players.All.Single().Heroes.Single();
				Assert.Equal(new[] { hero.Id }, Data.DungeonPartyMemberIDList);
				Assert.Equal("1", Boot.Text(Tab + "SelectedHeroPanel/HeroSlotPrefab(Clone)/_slotHeroGradeText"));
				Assert.Equal("10s until auto entry", Boot.Text(Tab + "AutoEnterText"));
				// 45 frames of 1/30 s are 1.5 game seconds, so the countdown that read 10s now
				// reads 9s.
				Boot.Frames(45);
				Assert.Equal("9s until auto entry", Boot.Text(Tab + "AutoEnterText"));
				// The toggle's state is saved to PlayerPrefs, which live in the device's data
				// folder.
				Assert.Equal(1, PlayerPrefs.GetInt("is_autoenter_checked"));
			}
		}

		[Fact]
		public void TheCautionShowsTodaysPassivesOnceADay()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				Player.Program.Tap("Main/Canvas/BottomNavigation/DungeonTabButton");
				Boot.Frames(2);
				// The expected passives come from the table row for the machine's current weekday,
				// so the test holds on any day.
				var today = CSVData.Instance.GetDungeonData(DateTime.Now.DayOfWeek);
				Assert.Equal(DialogType.DungeonCaution, Boot.Dialog);
				Assert.Equal(today.PassiveName[0].ToLocalized(), Boot.Text(Caution + "/Skill0/Name"));
				Assert.Equal(today.PassiveDesc[0].ToLocalized(), Boot.Text(Caution + "/Skill0/Description"));
				// A second skill row exists only when the day has more than one passive.
				Assert.Equal(today.PassiveName.Length > 1, GameObject.Find(Caution + "/Skill1") != null);
				Player.Program.Tap(Caution + "/ConfirmButton");
				Boot.Frames(2);
				Assert.Null(Boot.Dialog);
				// The close time is stored as a date string in PlayerPrefs. Only its date part has
				// to be today, and that is what keeps the caution shut for the rest of the day.
				Assert.Equal(DateTime.Now.Date, DateTime.Parse(PlayerPrefs.GetString("last_caution_close_time")).Date);

				// back on the tab the same day: no caution, until its button is tapped
				Player.Program.Tap("Main/Canvas/BottomNavigation/QuestTabButton");
				Player.Program.Tap("Main/Canvas/BottomNavigation/DungeonTabButton");
				Boot.Frames(2);
				Assert.Null(Boot.Dialog);
				Player.Program.Tap(Tab + "CautionButton");
				Boot.Frames(1);
				Assert.Equal(DialogType.DungeonCaution, Boot.Dialog);
			}
		}

		[Fact]
		public void EnteringUsesATicketAndTheRunShowsItsCountdownQuestsAndDamage()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				OpenTab();
				MakeParty();
				Enter();
				var state = server.Players.All.Single();
				Assert.Equal(4, state.Currencies["dungeon_ticket"]);
				Assert.Equal(1, state.DungeonEnter);
				Assert.Equal(1, Data.TodaysDungeonEnterCount);
				Assert.Equal(1, Data.TodaysDungeonStep);
				// The stage label switches to the floor, "1 F" for the day's first entry.
				Assert.True(Boot.Until(() => Boot.Text(Stage) == "1 F", 5));

				const string Hud = "Main/Canvas/DialogDungeon/";
				// Sixty frames are two game seconds. With the frames already spent entering and
				// waiting for the floor, the first field of the 30 s timer must lie between 26 and
				// 29.
				Boot.Frames(60);
				var time = Boot.Text(Hud + "TimeText").Split(':');
				Assert.InRange(int.Parse(time[0]), 26, 29);
				// the quest of one entry is done; the hero's damage is on the meter
				var quests = UnityEngine.Object.FindObjectOfType<DialogControllerDungeonQuest>().DungeonQuestScrollRect.content;
				// Of the four quest items, only the third shows its clear panel.
				Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(0, 4).Select(i => quests.GetChild(i).GetComponent<DungeonQuestListItem>().ClearPanel.activeSelf));
				var meter = Hud + "DungeonDamamgeMeterPanel/DungeonDamageMeterListPrefab(Clone)/";
				Assert.Equal(Data.GetHirableCharacterDataByID(Data.DungeonPartyMemberIDList[0]).TableData.Description.CharacterNameKey.ToLocalized(), Boot.Text(meter + "CharacterNameText"));
				Assert.True(Boot.Until(() => Boot.Text(meter + "DamageAmountText") != "0", 10));
			}
		}
	
		[Fact]
		public void OnTimeOverTheExitPaysTheQuestsDoneAndTheStageBattleResumes()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				// The stage is recorded before entering, so the return to that same stage can be
				// checked.
				var stage = Battle.GetStage();
				OpenTab();
				MakeParty();
				Enter();

				// the 30 s run ends (time over or the party falls): the exit's reward dialog, the stage battle again
				Assert.True(Boot.Until(() => Boot.Dialog == DialogType.Reward, 40));
				Assert.IsType<BattleStateNormal>(Battle);
				Assert.Equal(stage, Battle.GetStage());
				Assert.True(Boot.Until(() => Boot.Text(Stage).StartsWith("Stage " + stage), 5));
				var state = server.Players.All.Single();
				// Only quest 3 was paid. Its 10 gems show on the server, in PlayerData and in the
				// reward dialog.
				Assert.Equal(new[] { 3 }, state.DungeonQuestsPaid);
				Assert.Equal(10, state.Currencies["gem"]);
				Assert.Equal(10, Data.Gem);
				Assert.Equal("10", Boot.Text("Main/Canvas/DialogReward/CountText"));
				Assert.Equal(Data.TodaysDungeonStep, state.DungeonStep);
				// Key is the ticket count: 5 at the start, minus the one spent on entry.
				Assert.Equal(4, Data.DungeonTicketInfo.Key);
				Assert.Equal("4 / 5", Boot.Text(Tab + "DungeonTicketCount"));
			}
		}

		[Fact]
		public void TicketsComeBackByTimeAndAutoEntryWaitsForOne()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				Boot.Change(server, device, p => p.Currencies["dungeon_ticket"] = 0);
				OpenTab();
				MakeParty();
				Assert.Equal("0 / 5", Boot.Text(Tab + "DungeonTicketCount"));
				Player.Program.Tap(Tab + "AutoEnterToggle");
				Boot.Frames(30);
				Assert.Equal("Waiting for a ticket", Boot.Text(Tab + "AutoEnterText"));

				// one ticket left two and a half intervals ago: two came back, the next one is half an interval away
				var since = GameServer.Players.Now().AddSeconds(-2.5 * 1800);
				Boot.Change(server, device, p =>
				{
					p.Currencies["dungeon_ticket"] = 1;
					p.DungeonTicketUpdatedTime = since;
				});
				// The tab is tapped directly. OpenTab closed the caution earlier today, and Change
				// keeps the device folder where that close time is recorded.
				Player.Program.Tap("Main/Canvas/BottomNavigation/DungeonTabButton");
				Boot.Frames(2);
				Assert.Equal("3 / 5", Boot.Text(Tab + "DungeonTicketCount"));
				Assert.InRange(int.Parse(Boot.Text(Tab + "DungeonTicketChargeTime").Split(':')[0]), 14, 15);
				Enter();
				var state = server.Players.All.Single();
				Assert.Equal(2, state.Currencies["dungeon_ticket"]);
				// Entering spends one of the three tickets. The update time moves on by the two
				// whole intervals counted, 3600 s, so the half interval already run keeps
				// counting.
				Assert.Equal(since.AddSeconds(2 * 1800), state.DungeonTicketUpdatedTime);
			}
		}

		[Fact]
		public void EachQuestPaysOnceAndEveryFifthFloorHoldsTheBoss()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// today's climb is at floor 10
				Boot.Change(server, device, p =>
				{
					// The day is stored as today's date, so the stored floor counts as today's
					// climb.
					p.DungeonDay = DateTime.Now.ToString("yyyy-MM-dd");
					p.DungeonStep = 10;
				});
				OpenTab();
				MakeParty();
				Enter();
				Assert.Equal(10, Data.TodaysDungeonStep);
				// Floor 10 is a fifth floor, so the first enemy must be the first monster of
				// today's first boss entry.
				var boss = CSVData.Instance.GetDungeonData(DateTime.Now.DayOfWeek).Boss[0];
				Assert.True(Boot.Until(() => Enemies.Count > 0, 5));
				Assert.Equal(Singleton.Normal<GameDataManager>.Instance.GetMonstersData(boss)[0].TableId, Enemies[0].TableId);

				// floors 5 (gold) and the first entry (gems) are done
				Assert.True(Boot.Until(() => Boot.Dialog == DialogType.Reward, 40));
				var state = server.Players.All.Single();
				Assert.Contains(1, state.DungeonQuestsPaid);
				Assert.Contains(3, state.DungeonQuestsPaid);
				Assert.DoesNotContain(4, state.DungeonQuestsPaid);
				Assert.Equal("1 / 2", Boot.Text("Main/Canvas/DialogReward/RewardNumText"));
				Assert.Equal(10, state.Currencies["gem"]);

				// the next run starts with the monster left standing and pays those quests no more
				var left = state.DungeonMonsterType;
				Enter();
				Assert.Equal(left != 0, Data.IsMonsterRemained);
				if (left != 0) Assert.True(Boot.Until(() => Enemies.Count > 0 && Enemies[0].TableId == left, 5));
				Assert.True(Boot.Until(() => Battle is BattleStateNormal, 40));
				// Gems stay at 10 after the second run, and no quest id is stored twice.
				Assert.Equal(10, server.Players.All.Single().Currencies["gem"]);
				Assert.Equal(state.DungeonQuestsPaid.Distinct().Count(), state.DungeonQuestsPaid.Count);
			}
		}

		[Fact]
		public void WithNoTicketTheEntryCostsGemsAndIsRefusedWhenShort()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				Boot.Change(server, device, p =>
				{
					p.Currencies["dungeon_ticket"] = 0;
					p.DungeonTicketUpdatedTime = GameServer.Players.Now();
					// Ten gems are below the 50 the entry costs (see the end of the test), so the
					// tap brings an alert instead of a purchase confirm.
					p.Currencies["gem"] = 10;
				});
				OpenTab();
				MakeParty();
				Player.Program.Tap(Tab + "DungeonEnterButton");
				Boot.Frames(2);
				Assert.Equal(DialogType.Alert, Boot.Dialog);
				Assert.NotNull(GameObject.Find("Main/Canvas/DialogAlert"));

				// the client counts a ticket the server no longer has: the server refuses the entry
				Boot.Change(server, device, p => p.Currencies["dungeon_ticket"] = 1);
				OpenTab();
				// This is set after the client signed in and counted one ticket, so only the
				// server knows the ticket is gone.
				server.Players.All.Single().Currencies["dungeon_ticket"] = 0;
				Player.Program.Tap(Tab + "DungeonEnterButton");
				// The condition never holds, so this just runs three game seconds for the request
				// and its reply. The false result is ignored.
				Boot.Until(() => false, 3);
				Assert.IsType<BattleStateNormal>(Battle);
				Assert.Equal(0, server.Players.All.Single().DungeonEnter);

				// with the gems, a confirm and the entry is bought
				Boot.Change(server, device, p => p.Currencies["gem"] = 100);
				OpenTab();
				Player.Program.Tap(Tab + "DungeonEnterButton");
				Boot.Frames(2);
				Assert.Equal(DialogType.ConfirmCost, Boot.Dialog);
				Player.Program.Tap("Main/Canvas/DialogConfirmCost/OkButton");
				Assert.True(Boot.Until(() => Battle is BattleStateDungeon, 30));
				var state = server.Players.All.Single();
				// 100 − 50: the entry cost 50 gems, while the tickets stay at 0.
				Assert.Equal(50, state.Currencies["gem"]);
				Assert.Equal(0, state.Currencies["dungeon_ticket"]);
				Assert.Equal(1, state.DungeonEnter);
				Assert.Equal(50, Data.Gem);
			}
		}
}
}
