/*
 * Drives the adventure tab end to end against a test server. Each test seeds the server-side
 * player through Boot.SignIn, opens the tab, taps rows and dialog buttons either by scene path or
 * through component references, and then checks both the server's PlayerState and the client's
 * PlayerData copy. Server replies land some frames after a tap, so the checks wait with
 * Boot.Until. The gem figures follow from the seeded balances: a refresh takes 30, an extra slot
 * 100 and finishing now 30.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The adventure tab: its list, refreshes and slots, the dispatch of heroes, the adventure under way and its reward.</summary>
	public class AdventureTests
	{
		const string Tab = "Main/Canvas/BottomNavigation/AdventureTabButton";
		const string Dispatch = "Main/Canvas/DialogAdventureDispatch";
		const string Info = "Main/Canvas/DialogAdventureInfo";
		const string Reward = "Main/Canvas/DialogAdventureReward";

		/// <summary>
		/// The client's copy of the player. Tests compare it with the server's PlayerState to show
		/// that a reply was applied on both sides.
		/// </summary>
		static PlayerData Data { get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; } }

		/// <summary>The player's adventures in the tab's slots.</summary>
		static List<GameServer.AdventureState> Slots(GameServer.PlayerState player)
		{
			// Hidden adventures are skipped, so index 0 is the tab's first row, and the tab's
			// active rows are expected in this same order.
			return player.Adventures.Where(a => a.Visible).ToList();
		}

		/// <summary>The first slot's adventure is the table's first (a knight of Bastia gets both its bonuses), under way
		/// since the minutes ago with the player's hero.</summary>
		static void UnderWay(GameServer.PlayerState player, int minutesAgo)
		{
			var adventure = Slots(player)[0];
			adventure.MetadataId = 1;
			adventure.IsStart = true;
			// Times are set back against the server's own clock, so the elapsed time alone decides
			// the state: the tests treat 1 minute as still under way and 11 as ended.
			adventure.StartDate = GameServer.Players.Now().AddMinutes(-minutesAgo);
			adventure.HeroIds = new List<int> { player.Heroes[0].Id };
			// Mutates the PlayerState in place, so it only works inside the SignIn seeding
			// callback, before the client loads the player.
			adventure.SuccessRate = 100;
		}

		static UIComponentAdventureTab OpenTab()
		{
			Assert.True(Player.Program.Tap(Tab));
			var tab = UnityEngine.Object.FindObjectOfType<UIComponentAdventureTab>();
			// The list fills only after the server answers, so an empty list after the wait fails
			// the test here rather than in a later index.
			Assert.True(Boot.Until(() => tab.AdventureList.Count > 0, 5));
			return tab;
		}

		static void Tap(Component button)
		{
			// Taps the component's own game object, for rows and buttons reached through the tab's
			// fields rather than a scene path.
			Assert.True(UnityEngine.EventSystems.ExecuteEvents.Tap(button.gameObject));
		}

		static T Dialog<T>(string path) where T : Component
		{
			// Waits first because dialogs are created after a reply. GetComponent can still give
			// null if the object lacks T.
			Assert.True(Boot.Until(() => GameObject.Find(path) != null, 10));
			return GameObject.Find(path).GetComponent<T>();
		}

		/// <summary>Picks the first hero of the dispatch dialog's list.</summary>
		static void ChooseHero()
		{
			// The path names the first HeroSlot in the list, which the tests take to be the
			// player's first hero.
			Assert.True(Player.Program.Tap(Dispatch + "/_selector/_scroll/content/HeroSlot/_mainButton"));
		}

		[Fact]
		public void TheListShowsTheSlotsAndRefreshesFreeThenForGemsAndGainsASlot()
		{
			using (var server = Boot.Server())
			{
				// 500 gems cover the 30-gem refresh and the 100-gem slot, leaving the 370 checked
				// at the end.
				var player = Boot.SignIn(server, p => p.Currencies["gem"] = 500);
				var tab = OpenTab();
				// Re-evaluated on each call, so every assertion reads the rows as they are then.
				// Inactive rows are left out.
				Func<IEnumerable<int>> shown = () => tab.AdventureList.Where(r => r.gameObject.activeSelf).Select(r => r.Data.AdventureMetadataID).ToList();
				Assert.Equal(Slots(player).Select(a => a.MetadataId), shown());
				// No seeded adventure has started, so every row offers Dispatch.
				Assert.All(tab.AdventureList, r => Assert.Equal("Dispatch", r.BtnText.text));

				// the free refresh
				Boot.Frames(1);
				Assert.Equal("Free Refresh", tab.ListRefreshBtnText.text);
				Tap(tab.ListRefreshBtn);
				Assert.True(Boot.Until(() => player.AdventureRefreshTime.HasValue, 10));
				// Only waits for the network to go idle; its result is not asserted.
				Boot.Until(() => !Engine.NetworkBusy, 5);
				Boot.Frames(2);
				Assert.Equal(Slots(player).Select(a => a.MetadataId), shown());

				// then for gems, after the cost is confirmed
				Boot.Frames(1);
				// Once the free refresh is spent, the button shows the gem price.
				Assert.Equal("30", tab.ListRefreshCostText.text);
				var drawn = Slots(player).Select(a => a.MetadataId).ToList();
				Tap(tab.ListRefreshBtn);
				Assert.True(Player.Program.Tap("Main/Canvas/DialogConfirmCost/OkButton"));
				// 500 - 30 = 470. The client total is waited on, then the server's is checked.
				Assert.True(Boot.Until(() => Data.Gem == 470, 10));
				Assert.Equal(470, player.GetCurrency("gem"));
				Assert.Equal(Slots(player).Select(a => a.MetadataId), shown());

				// a slot more
				Tap(tab.AddMaxSlotBtn);
				Assert.True(Player.Program.Tap("Main/Canvas/DialogConfirmCost/OkButton"));
				// The slot count goes from three rows to four.
				Assert.True(Boot.Until(() => tab.AdventureList.Count == 4, 10));
				// 470 - 100 = 370, so the slot cost 100 gems.
				Assert.Equal(370, player.GetCurrency("gem"));
				Assert.Equal(370, Data.Gem);
				Assert.Equal(4, Slots(player).Count);
				Assert.Equal(Slots(player).Select(a => a.MetadataId), shown());
			}
		}

		[Fact]
		public void DispatchSendsTheChosenHeroesWhoAreBusyUntilTheEnd()
		{
			using (var server = Boot.Server())
			{
				// Every slot gets the table's first adventure, so whichever row is tapped gives
				// the knight its 100%.
				var player = Boot.SignIn(server, p => Slots(p).ForEach(a => a.MetadataId = 1));
				var hero = player.Heroes[0].Id;
				var tab = OpenTab();
				Tap(tab.AdventureList[0].AdventureBtn);
				var dialog = Dialog<DialogControllerAdventureDispatch>(Dispatch);
				ChooseHero();
				Assert.Equal("Very high (100%)", dialog.SuccessProbability.text);

				Assert.True(Player.Program.Tap(Dispatch + "/_selector/ConfirmButton"));
				var adventure = Slots(player)[0];
				// The server marks the start. Waiting on it orders the later checks after the
				// reply.
				Assert.True(Boot.Until(() => adventure.IsStart, 10));
				Assert.Equal(new[] { hero }, adventure.HeroIds);
				Assert.Equal(100, adventure.SuccessRate);
				// the daily and weekly missions of adventure tries count it
				Assert.Equal(1, player.Missions["1"]);
				Assert.True(Boot.Until(() => GameObject.Find(Dispatch) == null, 5));
				// The row switches to the executed state once the dialog is gone.
				Assert.Equal(AdventureListItem.AdventureState.Excuted, tab.AdventureList[0].CurrentState);
				Assert.Equal("In Progress", tab.AdventureList[0].BtnText.text);
				// A hero on an adventure drops out of the heroes the client offers for dispatch.
				Assert.DoesNotContain(hero, Data.GetAllExecutableAdventureHeroesID());
			}
		}

		[Fact]
		public void TheInfoDialogShowsTheTimeLeftAndFinishesNowForGems()
		{
			using (var server = Boot.Server())
			{
				// Started one minute ago, the adventure is still running, and 100 gems leave 70
				// after finishing now.
				var player = Boot.SignIn(server, p => { UnderWay(p, 1); p.Currencies["gem"] = 100; });
				var tab = OpenTab();
				Tap(tab.AdventureList[0].AdventureBtn);
				var dialog = Dialog<DialogControllerAdventureInfo>(Info);
				Boot.Frames(2);
				// Only the prefix is fixed, since the seconds keep running: under ten minutes are
				// left.
				Assert.StartsWith("00 : 0", dialog.CurrentTimeText.text);
				Assert.Equal("Very high (100%)", dialog.SuccessProbabilityText.text);

				Assert.True(Player.Program.Tap(Info + "/CompleteNowButton"));
				Assert.True(Boot.Until(() => Data.Gem == 70, 10));
				Assert.Equal(70, player.GetCurrency("gem"));
				// Finishing now moves StartDate back at least ten minutes on the server instead of
				// setting a flag, so the usual end check sees it over.
				Assert.True(Slots(player)[0].StartDate <= GameServer.Players.Now().AddMinutes(-10));
				// it ends in this session: the dialog and the row show it over, and the row claims its reward
				Boot.Frames(1);
				Assert.Equal("Done", dialog.CurrentTimeText.text);
				Assert.Equal("Claim", tab.AdventureList[0].BtnText.text);
				Assert.True(Player.Program.Tap(Info + "/OnClickCloseButton"));
				// An ended row opens the reward dialog instead of the info dialog.
				Tap(tab.AdventureList[0].AdventureBtn);
				Assert.Equal("The adventure succeeded!", Dialog<DialogControllerAdventureReward>(Reward).SuccessText.text);
			}
		}

		[Fact]
		public void TheEndedRowClaimsTheTablesRewardAndFreesTheHeroes()
		{
			using (var server = Boot.Server())
			{
				var player = Boot.SignIn(server, p => UnderWay(p, 11));
				var hero = player.Heroes[0].Id;
				var tab = OpenTab();
				var row = tab.AdventureList[0];
				// With 11 minutes gone the row offers Claim as soon as the tab opens.
				Assert.Equal("Claim", row.BtnText.text);
				// The hero stays busy until the reward is claimed.
				Assert.DoesNotContain(hero, Data.GetAllExecutableAdventureHeroesID());

				Tap(row.AdventureBtn);
				var dialog = Dialog<DialogControllerAdventureReward>(Reward);
				Assert.Equal("The adventure succeeded!", dialog.SuccessText.text);
				Assert.Equal("10", dialog.CountText.text);
				// The balance equals the reward, so the seeded player held no gems before it.
				Assert.Equal(10, player.GetCurrency("gem"));
				Assert.Equal(10, Data.Gem);
				var adventure = Slots(player)[0];
				Assert.False(adventure.IsStart);
				// Claiming resets the slot: not started and with no heroes, and the row keeps the
				// slot's adventure.
				Assert.Empty(adventure.HeroIds);
				Assert.Equal(adventure.MetadataId, row.Data.AdventureMetadataID);
				Assert.Equal("Dispatch", row.BtnText.text);
				// The claim gives the hero back to the dispatch list.
				Assert.Contains(hero, Data.GetAllExecutableAdventureHeroesID());
			}
		}

		[Fact]
		public void AFailedAdventureGivesGoldAndAMaterialRewardGoesToTheStack()
		{
			using (var server = Boot.Server())
			{
				var player = Boot.SignIn(server, p =>
				{
					UnderWay(p, 11);
					// A rate of 0 makes the first slot's adventure fail.
					Slots(p)[0].SuccessRate = 0;
					Slots(p)[1].MetadataId = 4;
					Slots(p)[1].IsStart = true;
					// The second slot runs adventure 4 from 121 minutes ago, past its end in this
					// test, and its material reward is checked below.
					Slots(p)[1].StartDate = GameServer.Players.Now().AddMinutes(-121);
					Slots(p)[1].SuccessRate = 100;
				});
				var tab = OpenTab();
				Tap(tab.AdventureList[0].AdventureBtn);
				var dialog = Dialog<DialogControllerAdventureReward>(Reward);
				Assert.Equal("The adventure failed. You still get a small reward.", dialog.SuccessText.text);
				Assert.Equal("Gold", dialog.RewardName.text);
				Assert.False(Slots(player)[0].IsStart);
				Assert.True(Player.Program.Tap(Reward + "/ConfirmButton"));

				// The sum is taken over every stack and is 0 when the player has none.
				var held = player.Materials.Where(m => m.MetadataId == "enchant_stone").Sum(m => m.Count);
				Tap(tab.AdventureList[1].AdventureBtn);
				// The same reward dialog component is read again, so the wait is for its text to
				// change to the second reward.
				Assert.True(Boot.Until(() => dialog.RewardName.text == "Enchant Stone", 10));
				Assert.Equal("5", dialog.CountText.text);
				// Single throws if the reward made a second stack, so this also checks that the 5
				// stones were added to the one stack.
				var stack = player.Materials.Single(m => m.MetadataId == "enchant_stone");
				Assert.Equal(held + 5, stack.Count);
				// The client keys its materials by the stack's Id.
				Assert.Equal(held + 5, Data.Materials[stack.Id].Count);
			}
		}

		[Fact]
		public void TheSuccessRateFollowsTheEnchantLevelsTheHeroCountAndTheBonuses()
		{
			using (var server = Boot.Server())
			{
				// the knight (enchant 0) on adventure 1 (suitable +0, class and area bonus) and 3 (suitable +10, three heroes)
				var player = Boot.SignIn(server, p => { Slots(p)[0].MetadataId = 1; Slots(p)[1].MetadataId = 3; });
				var tab = OpenTab();
				Tap(tab.AdventureList[0].AdventureBtn);
				// The dialog reference found here is read again after the dialog is reopened for
				// the second row.
				var dialog = Dialog<DialogControllerAdventureDispatch>(Dispatch);
				ChooseHero();
				Assert.Equal("Very high (100%)", dialog.SuccessProbability.text);
				// Each bonus row carries a single Text.
				var bonuses = dialog._bonusPanel.GetComponentsInChildren<UiCheckableSpriteTextCombo>();
				Assert.Equal(new[] { "+10.0%", "+5.0%" }, bonuses.Select(b => b.GetComponentsInChildren<Text>().Single().text));
				Assert.True(Player.Program.Tap(Dispatch + "/CloseButton"));

				// (0 + 100 - 10) / 100 * (90 - 40) less two heroes short
				Tap(tab.AdventureList[1].AdventureBtn);
				ChooseHero();
				// The comment's product is 0.9 × 50 = 45, and being two heroes short takes the
				// other 20 points down to 25.
				Assert.Equal("Low (25.00%)", dialog.SuccessProbability.text);
				Assert.True(Player.Program.Tap(Dispatch + "/_selector/ConfirmButton"));
				// A low chance asks for confirmation first, so nothing is started on the server
				// yet.
				Assert.True(Boot.Until(() => GameObject.Find("Main/Canvas/DialogConfirm") != null, 5));
				Assert.False(Slots(player)[1].IsStart);
			}
		}

		[Fact]
		public void TheFreeRefreshWaitsForItsTimeFinishingNowNeedsItsGemsAndTheRewardTheEnd()
		{
			using (var server = Boot.Server())
			{
				// the player refreshed for free a moment ago, on another device
				var player = Boot.SignIn(server, p => { UnderWay(p, 1); p.Currencies["gem"] = 20; p.AdventureRefreshTime = GameServer.Players.Now(); });
				var tab = OpenTab();
				// The server's list before the refused refresh, to show that it is kept.
				var drawn = Slots(player).Select(a => a.MetadataId).ToList();
				Boot.Frames(1);
				Tap(tab.ListRefreshBtn);
				// The free refresh is not due yet, so an alert comes instead of a new list.
				Assert.True(Boot.Until(() => GameObject.Find("Main/Canvas/DialogAlert") != null, 10));
				Assert.Equal(drawn, Slots(player).Select(a => a.MetadataId));
				Assert.Equal(drawn, tab.AdventureList.Select(r => r.Data.AdventureMetadataID));
				Assert.True(Player.Program.Tap("Main/Canvas/DialogAlert/OkButton"));
				Assert.True(Boot.Until(() => GameObject.Find("Main/Canvas/DialogAlert") == null, 5));

				Tap(tab.AdventureList[0].AdventureBtn);
				Dialog<DialogControllerAdventureInfo>(Info);
				Assert.True(Player.Program.Tap(Info + "/CompleteNowButton"));
				// 20 gems are fewer than the 30 that finishing now costs, so it is refused and the
				// balance stays.
				Assert.True(Boot.Until(() => GameObject.Find("Main/Canvas/DialogAlert") != null, 10));
				Assert.Equal(20, player.GetCurrency("gem"));
				var start = Slots(player)[0].StartDate;

				JSONObject failure = null;
				// Calls the API directly, since the row offers no claim while the adventure runs,
				// to show that the server itself refuses an early reward.
				APIHelper.AdventureGetReward(Slots(player)[0].Id, json => { }, json => failure = json);
				Assert.True(Boot.Until(() => failure != null, 10));
				Assert.Equal(GameServer.Api.NotMeetingTheRequirements, (int)failure.GetNumber("code"));
				Assert.True(Slots(player)[0].IsStart);
				// The refused claim leaves the adventure running from the same start.
				Assert.Equal(start, Slots(player)[0].StartDate);
			}
		}
	}
}
