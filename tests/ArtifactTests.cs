/*
 * Drives the artifact tab, its buy window and its detail and destroy dialogs through scene paths
 * against a test server, then checks the server's PlayerState and the client's PlayerData side by
 * side. Artifacts are added to the server state before the client loads it, either inside the
 * SignIn callback or followed by Boot.Game on the same device. The last tests run the battle
 * itself, sampling a hero's stats and the gold each coin pays, and compare figures taken before
 * and after artifacts are owned. Ancient coin and gem balances are seeded so that each price can
 * be read from the difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The artifact tab, its buy window, an artifact's detail and destroy, and what owning one changes.</summary>
	public class ArtifactTests
	{
		const string Tab = "Main/Canvas/ArtifactTab";
		/// <summary>
		/// The first list row, as the clone of the row prefab.
		/// </summary>
		const string Row = Tab + "/ArtifactScrollView/ArtifactScroll/ArtifactListItem(Clone)";
		const string Buy = "Main/Canvas/DialogArtifactBuy";
		const string Confirm = "Main/Canvas/DialogConfirmCost/OkButton";

		/// <summary>
		/// The client's copy of the player, checked against the server state after each reply.
		/// </summary>
		static PlayerData PlayerData
		{
			get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
		}

		/// <summary>Gives the player the artifact at the level, with its options.</summary>
		static void Own(GameServer.Server server, GameServer.PlayerState player, int metadataId, int level, params int[] options)
		{
			// Changes only the server. The client sees the artifact once it loads the player
			// again, which is why the battle test calls Boot.Game after owning.
			player.Artifacts.Add(new GameServer.ArtifactState { Id = server.Players.NextId(), MetadataId = metadataId, Level = level, Options = options.ToList() });
		}

		static void Tap(string path)
		{
			// The path is the failure message. The frame after it lets the UI react before the
			// next read.
			Assert.True(Player.Program.Tap(path), path);
			Boot.Frames(1);
		}

		static bool Shows(string path, string text)
		{
			// Polls until the text matches, for labels that change only after a server reply.
			return Boot.Until(() => Boot.Text(path) == text, 10);
		}

		static UnityEngine.UI.Button Button(string path)
		{
			// Throws if the path is not in the scene.
			return GameObject.Find(path).GetComponent<UnityEngine.UI.Button>();
		}

		static string[] WindowNames()
		{
			// Reads the window's three item slots. A slot with no name gives null and is dropped,
			// and the names are sorted so that the order on screen does not matter.
			return Enumerable.Range(0, 3).Select(i => Boot.Text(Buy + "/ArtifactGrid/DialogArtifactListItem" + i + "/ArtifactNameText")).Where(n => n != null).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void TheTabListsTheOwnedArtifactsLevelsOneUpAndAddsASlot()
		{
			using (var server = Boot.Server())
			{
				var player = Boot.SignIn(server, p =>
				{
					p.Currencies["ancient_coin"] = 100;
					p.Currencies["gem"] = 300;
					// Golden Goose at level 1 with option 101, which the tab shows as quest gold +
					// 10%.
					Own(server, p, 1, 1, 101);
				});
				Tap("Main/Canvas/BottomNavigation/ArtifactTabButton");
				Assert.Equal("Golden Goose Lv.1", Boot.Text(Row + "/ArtifactNameText"));
				Assert.Equal("Quest gold + 10% \n", Boot.Text(Row + "/OptionText"));
				Assert.Equal("12", Boot.Text(Row + "/LevelUpCost"));
				// With one owned and no slot bought, three slots is the starting count.
				Assert.Equal("Artifacts 1/3", Boot.Text(Tab + "/ArtifactSlotStateText"));

				// level up: 10 x 1.2 ancient coins
				Tap(Row + "/LevelUpBtn");
				Assert.True(Shows(Row + "/ArtifactNameText", "Golden Goose Lv.2"));
				Assert.Equal("Quest gold + 15% \n", Boot.Text(Row + "/OptionText"));
				Assert.Equal(2, player.Artifacts.Single().Level);
				// 100 - 12 = 88 on both sides.
				Assert.Equal(88, player.GetCurrency("ancient_coin"));
				Assert.Equal(88, PlayerData.AncientCoin);

				// a slot: 100 gems, then 150
				Assert.Equal("100", Boot.Text(Tab + "/ArtifactMaxSlotIncreaseCostText"));
				Tap(Tab + "/ArtifactSlotIncreaseButton");
				Tap(Confirm);
				Assert.True(Shows(Tab + "/ArtifactSlotStateText", "Artifacts 1/4"));
				Assert.Equal("150", Boot.Text(Tab + "/ArtifactMaxSlotIncreaseCostText"));
				Assert.Equal(4, player.ArtifactSlot);
				// 300 - 100 = 200, and the next slot is priced at 150.
				Assert.Equal(200, player.GetCurrency("gem"));
				Assert.Equal(200, PlayerData.Gem);
			}
		}

		[Fact]
		public void TheBuyWindowSellsAnArtifactAndDrawsANewListForFreeAndForGems()
		{
			using (var server = Boot.Server())
			{
				var player = Boot.SignIn(server, p =>
				{
					p.Currencies["ancient_coin"] = 30;
					p.Currencies["gem"] = 60;
					// The window is fixed, so the names and prices below are known.
					p.ArtifactWindow = new List<int> { 1, 2, 3 };
				});
				Tap("Main/Canvas/BottomNavigation/ArtifactTabButton");
				Tap(Tab + "/ArtifacBuyButton");
				Assert.Equal(new[] { "Golden Goose", "Sand Hourglass", "War Banner" }, WindowNames());
				Assert.Equal("30", Boot.Text(Buy + "/CurrentCoin"));

				// buying the first: it moves to the tab, its price is paid
				Assert.Equal("Golden Goose", Boot.Text(Buy + "/ArtifactGrid/DialogArtifactListItem0/ArtifactNameText"));
				Assert.Equal("10", Boot.Text(Buy + "/ArtifactGrid/DialogArtifactListItem0/Cost"));
				Tap(Buy + "/ArtifactGrid/DialogArtifactListItem0/ArtifactBuyButton");
				// 30 - 10 = 20 after buying the 10-coin Golden Goose.
				Assert.True(Shows(Buy + "/CurrentCoin", "20"));
				// The bought artifact leaves the window, and its slot stops being read.
				Assert.Equal(new[] { "Sand Hourglass", "War Banner" }, WindowNames());
				Assert.Equal(1, player.Artifacts.Single().MetadataId);
				Assert.Equal(20, player.GetCurrency("ancient_coin"));
				Assert.Equal("Golden Goose Lv.1", Boot.Text(Row + "/ArtifactNameText"));

				// the free refresh draws the ones not on show, then waits 30 minutes
				Tap(Buy + "/RefrashTime");
				Assert.True(Boot.Until(() => WindowNames().Contains("Lucky Coin"), 10));
				Assert.Equal(new[] { "Lucky Coin", "Merchant's Scale", "Swift Boots" }, WindowNames());
				// The server's new window holds none of the ids 1 to 3.
				Assert.Equal(new[] { 4, 5, 6 }, player.ArtifactWindow.OrderBy(id => id));
				// The wait starts at 30 minutes, so the countdown soon shows 29.
				Assert.True(Boot.Until(() => Boot.Text(Buy + "/RefrashTimeText").StartsWith("29 : "), 5));

				// the gem refresh, after its confirmation: 50 gems
				Tap(Buy + "/RefrashGem");
				Tap(Confirm);
				// The gem refresh may draw artifacts seen before, such as War Banner and Sand
				// Hourglass again.
				Assert.True(Boot.Until(() => WindowNames().Contains("War Banner"), 10));
				Assert.Contains("Sand Hourglass", WindowNames());
				// 60 - 50 = 10.
				Assert.Equal(10, player.GetCurrency("gem"));
				Assert.Equal(10, PlayerData.Gem);
				// The server and client windows hold the same ids, compared in sorted order.
				Assert.Equal(player.ArtifactWindow.OrderBy(id => id), PlayerData.BuyableArtifactMetadataIDList.OrderBy(id => id));
			}
		}

		[Fact]
		public void ARowOpensItsDetailWhoseDestroyPaysBackAndShowsTheReward()
		{
			using (var server = Boot.Server())
			{
				// War Banner at level 3 with both of its options.
				var player = Boot.SignIn(server, p => Own(server, p, 2, 3, 201, 202));
				Tap("Main/Canvas/BottomNavigation/ArtifactTabButton");
				Tap(Row);
				Assert.Equal("War Banner Lv.3", Boot.Text("Main/Canvas/DialogArtifactDetailPopUp/ArtifactNameText"));
				Tap("Main/Canvas/DialogArtifactDetailPopUp/DestroyButton");
				// the coins paid for levels 1 to 3 (15, 18, 23), half of them
				Assert.Equal("28", Boot.Text("Main/Canvas/DialogArtifactDestroyPopUp/Panel/RewardText"));

				Tap("Main/Canvas/DialogArtifactDestroyPopUp/DestroyButton");
				Assert.True(Boot.Until(() => GameObject.Find("Main/Canvas/DialogReward") != null, 10));
				// The reward dialog repeats the refund the destroy dialog showed.
				Assert.Equal("28", Boot.Text("Main/Canvas/DialogReward/CountText"));
				Assert.Empty(player.Artifacts);
				Assert.Equal(28, player.GetCurrency("ancient_coin"));
				Assert.Empty(PlayerData.OwnedArtifacts);
				Assert.Equal(28, PlayerData.AncientCoin);
				// The row is gone and the empty list shows its text instead.
				Assert.Null(GameObject.Find(Row));
				Assert.Equal("You have no artifacts yet.", Boot.Text(Tab + "/EmptyText"));
			}
		}
	
		/// <summary>The battle's first hero, and the gold of the first coin the battle pays out.</summary>
		static CharacterBase Hero()
		{
			CharacterBase hero = null;
			// Polls for any character of the HERO type, since the battle creates them some frames
			// after loading.
			Assert.True(Boot.Until(() => (hero = UnityEngine.Object.FindObjectsOfType<CharacterBase>().FirstOrDefault(c => c.CharacterType == CharacterBase.CHARACTER_TYPE.HERO)) != null, 30));
			return hero;
		}

		/// <summary>The gold of the coins the battle pays out from now on, until the condition on them holds.</summary>
		static List<double> Coins(Func<List<double>, bool> until)
		{
			var coins = new List<double>();
			// Records each gold amount in the order the battle pays it. The handler is added on
			// every call, so a later call sees its own list only.
			Singleton.Normal<NotificationCenter>.Instance.OnPropertyAdded += (type, amount) => { if (type == COST_TYPE.GOLD) coins.Add(amount); };
			// Runs the game until the condition holds, failing after the bound.
			Assert.True(Boot.Play(() => until(coins), 300));
			return coins;
		}

		[Fact]
		public void OwnedArtifactsRaiseQuestGoldMonsterGoldAndTheHeroesStats()
		{
			using (var server = Boot.Server())
			{
				// a player with the first quest open: its gold a minute is what a monster's coins are worth
				var device = Boot.Game();
				var player = server.Players.All.Single();
				player.Quest = new List<int> { 1 };
				player.QuestLevel = new List<int> { 1 };
				player.QuestAuto = new List<bool> { false };
				// The quest start is local time, formatted as the game stores it.
				player.QuestStartTime = new List<string> { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
				// Restarting on the same device makes the client load the edited quests.
				Boot.Game(device);
				var quest = PlayerData.Quests.Single(q => q.ID == 1);
				var questGold = quest.Output;
				var hero = Hero().abilityController;
				double atk = hero[AbilityEnums.ABILITY.ATK], hp = hero[AbilityEnums.ABILITY.HP];
				// The baseline is the first coin paid without artifacts.
				var coin = Coins(c => c.Count > 0)[0];

				// Golden Goose (quest gold +10%), War Banner (ATK and HP +5%), Lucky Coin (monster gold +10%, boss gold +20%)
				Own(server, player, 1, 1, 101);
				Own(server, player, 2, 1, 201, 202);
				Own(server, player, 4, 1, 401, 402);
				// The client reloads with the three artifacts.
				Boot.Game(device);
				Assert.Equal(10f, ArtifactManager.Instance.GetArtifactBuffByType(eArtifactOptionType.quest_gold));
				// Output grows by the 10%: for example, 100 becomes 110.
				Assert.Equal(questGold * 1.1, PlayerData.Quests.Single(q => q.ID == 1).Output, 6);
				hero = Hero().abilityController;
				Assert.Equal(atk * 1.05, hero[AbilityEnums.ABILITY.ATK], 6);
				Assert.Equal(hp * 1.05, hero[AbilityEnums.ABILITY.HP], 6);
				// Only a boss coin, worth 1.2 times the baseline, passes 1.15, so the run goes on
				// until a boss pays out.
				var coins = Coins(c => c.Any(g => g > coin * 1.15));
				// The first coin afterwards comes from a monster and is 1.1 times the baseline,
				// and the largest is the boss's.
				Assert.Equal(coin * 1.1, coins[0], 6);
				Assert.Equal(coin * 1.2, coins.Max(), 6);
			}
		}

		[Fact]
		public void PurchasesWantCoinsAndAFreeSlotTheFreeRefreshWaitsAndASlotWantsGems()
		{
			using (var server = Boot.Server())
			{
				var player = Boot.SignIn(server, p =>
				{
					p.Currencies["ancient_coin"] = 12;
					p.Currencies["gem"] = 40;
					p.ArtifactWindow = new List<int> { 1, 2, 3 };
					// Two slots with two artifacts owned leaves none free.
					p.ArtifactSlot = 2;
					Own(server, p, 4, 1, 401, 402);
					Own(server, p, 5, 1, 501);
				});
				Tap("Main/Canvas/BottomNavigation/ArtifactTabButton");
				Tap(Tab + "/ArtifacBuyButton");

				// 12 ancient coins buy Golden Goose (10), not War Banner (15); but both slots are taken
				var row = Buy + "/ArtifactGrid/DialogArtifactListItem";
				Assert.Equal("Golden Goose", Boot.Text(row + "0/ArtifactNameText"));
				Assert.True(Button(row + "0/ArtifactBuyButton").interactable);
				// Buttons follow the coins: 12 covers 10 but not 15.
				Assert.False(Button(row + "1/ArtifactBuyButton").interactable);
				Tap(row + "0/ArtifactBuyButton");
				// The slot check refuses the buy even though its button is enabled, and nothing is
				// spent.
				Assert.Equal("Your artifact slots are full.", Boot.Text("Main/Canvas/DialogFadeAlert/TextMessage"));
				Assert.Equal(2, player.Artifacts.Count);
				Assert.Equal(12, player.GetCurrency("ancient_coin"));

				// after a free refresh its button waits 30 minutes; with that wait wiped from the prefs, the server refuses
				Tap(Buy + "/RefrashTime");
				// The window must change and the button be disabled before the wait is wiped.
				Assert.True(Boot.Until(() => !player.ArtifactWindow.SequenceEqual(new[] { 1, 2, 3 }) && !Button(Buy + "/RefrashTime").interactable, 10));
				var window = player.ArtifactWindow.ToList();
				// The wait lives in the client's prefs, so deleting the key enables the button
				// while the server still has its own record.
				PlayerPrefs.DeleteKey("NextArtifactRefrashTime");
				Assert.True(Boot.Until(() => Button(Buy + "/RefrashTime").interactable, 5));
				Tap(Buy + "/RefrashTime");
				Assert.True(Shows("Main/Canvas/DialogAlert/MessageText", "The artifact list cannot be refreshed yet."));
				// The refused refresh leaves the server's window as it was.
				Assert.Equal(window, player.ArtifactWindow);
				Tap("Main/Canvas/DialogAlert/OkButton");

				// the third slot costs 50 gems: 40 are too few
				Tap(Buy + "/CloseButton");
				// The third slot costs 50, against 100 for the fourth in the first test.
				Assert.Equal("50", Boot.Text(Tab + "/ArtifactMaxSlotIncreaseCostText"));
				Tap(Tab + "/ArtifactSlotIncreaseButton");
				Tap(Confirm);
				Assert.True(Shows("Main/Canvas/DialogAlert/MessageText", "Not enough gems."));
				Assert.Equal(2, player.ArtifactSlot);
				// The refusal leaves both the slots and the gems untouched.
				Assert.Equal(40, player.GetCurrency("gem"));
			}
		}
	}
}
