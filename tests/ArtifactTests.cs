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
		const string Row = Tab + "/ArtifactScrollView/ArtifactScroll/ArtifactListItem(Clone)";
		const string Buy = "Main/Canvas/DialogArtifactBuy";
		const string Confirm = "Main/Canvas/DialogConfirmCost/OkButton";

		static PlayerData PlayerData
		{
			get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
		}

		/// <summary>A player signed in again after the server's state was given these: currencies, the window on show,
		/// owned artifacts (metadata id, level).</summary>
		static GameServer.PlayerState SignedIn(GameServer.Server server, double ancientCoin, double gem, int[] window, params int[][] owned)
		{
			var device = Boot.Game();
			var player = server.Players.All.Single();
			player.Currencies["ancient_coin"] = ancientCoin;
			player.Currencies["gem"] = gem;
			player.ArtifactWindow = window.ToList();
			var options = new Dictionary<int, List<int>> { { 1, new List<int> { 101 } }, { 2, new List<int> { 201, 202 } }, { 3, new List<int> { 301, 302 } }, { 4, new List<int> { 401 } } };
			foreach (var artifact in owned)
				player.Artifacts.Add(new GameServer.ArtifactState { Id = server.Players.NextId(), MetadataId = artifact[0], Level = artifact[1], Options = options[artifact[0]] });
			Boot.Game(device);
			return player;
		}

		static void Tap(string path)
		{
			Assert.True(Player.Program.Tap(path), path);
			Boot.Frames(1);
		}

		static bool Shows(string path, string text)
		{
			return Boot.Until(() => Boot.Text(path) == text, 10);
		}

		static string[] WindowNames()
		{
			return Enumerable.Range(0, 3).Select(i => Boot.Text(Buy + "/ArtifactGrid/DialogArtifactListItem" + i + "/ArtifactNameText")).Where(n => n != null).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void TheTabListsTheOwnedArtifactsLevelsOneUpAndAddsASlot()
		{
			using (var server = Boot.Server())
			{
				var player = SignedIn(server, 100, 300, new[] { 3, 4 }, new[] { 1, 1 });
				Tap("Main/Canvas/BottomNavigation/ArtifactTabButton");
				Assert.Equal("Golden Goose Lv.1", Boot.Text(Row + "/ArtifactNameText"));
				Assert.Equal("Quest gold + 10% \n", Boot.Text(Row + "/OptionText"));
				Assert.Equal("12", Boot.Text(Row + "/LevelUpCost"));
				Assert.Equal("Artifacts 1/3", Boot.Text(Tab + "/ArtifactSlotStateText"));

				// level up: 10 x 1.2 ancient coins
				Tap(Row + "/LevelUpBtn");
				Assert.True(Shows(Row + "/ArtifactNameText", "Golden Goose Lv.2"));
				Assert.Equal("Quest gold + 15% \n", Boot.Text(Row + "/OptionText"));
				Assert.Equal(2, player.Artifacts.Single().Level);
				Assert.Equal(88, player.GetCurrency("ancient_coin"));
				Assert.Equal(88, PlayerData.AncientCoin);

				// a slot: 100 gems, then 150
				Assert.Equal("100", Boot.Text(Tab + "/ArtifactMaxSlotIncreaseCostText"));
				Tap(Tab + "/ArtifactSlotIncreaseButton");
				Tap(Confirm);
				Assert.True(Shows(Tab + "/ArtifactSlotStateText", "Artifacts 1/4"));
				Assert.Equal("150", Boot.Text(Tab + "/ArtifactMaxSlotIncreaseCostText"));
				Assert.Equal(4, player.ArtifactSlot);
				Assert.Equal(200, player.GetCurrency("gem"));
				Assert.Equal(200, PlayerData.Gem);
			}
		}

		[Fact]
		public void TheBuyWindowSellsAnArtifactAndDrawsANewListForFreeAndForGems()
		{
			using (var server = Boot.Server())
			{
				var player = SignedIn(server, 30, 60, new[] { 1, 2, 3 });
				Tap("Main/Canvas/BottomNavigation/ArtifactTabButton");
				Tap(Tab + "/ArtifacBuyButton");
				Assert.Equal(new[] { "Golden Goose", "Sand Hourglass", "War Banner" }, WindowNames());
				Assert.Equal("30", Boot.Text(Buy + "/CurrentCoin"));

				// buying the first: it moves to the tab, its price is paid
				Assert.Equal("Golden Goose", Boot.Text(Buy + "/ArtifactGrid/DialogArtifactListItem0/ArtifactNameText"));
				Assert.Equal("10", Boot.Text(Buy + "/ArtifactGrid/DialogArtifactListItem0/Cost"));
				Tap(Buy + "/ArtifactGrid/DialogArtifactListItem0/ArtifactBuyButton");
				Assert.True(Shows(Buy + "/CurrentCoin", "20"));
				Assert.Equal(new[] { "Sand Hourglass", "War Banner" }, WindowNames());
				Assert.Equal(1, player.Artifacts.Single().MetadataId);
				Assert.Equal(20, player.GetCurrency("ancient_coin"));
				Assert.Equal("Golden Goose Lv.1", Boot.Text(Row + "/ArtifactNameText"));

				// the free refresh draws the ones not on show, then waits 30 minutes
				Tap(Buy + "/RefrashTime");
				Assert.True(Boot.Until(() => WindowNames().Contains("Lucky Coin"), 10));
				Assert.Equal(new[] { "Lucky Coin", "Merchant's Scale", "Swift Boots" }, WindowNames());
				Assert.Equal(new[] { 4, 5, 6 }, player.ArtifactWindow.OrderBy(id => id));
				Assert.True(Boot.Until(() => Boot.Text(Buy + "/RefrashTimeText").StartsWith("29 : "), 5));

				// the gem refresh, after its confirmation: 50 gems
				Tap(Buy + "/RefrashGem");
				Tap(Confirm);
				Assert.True(Boot.Until(() => WindowNames().Contains("War Banner"), 10));
				Assert.Contains("Sand Hourglass", WindowNames());
				Assert.Equal(10, player.GetCurrency("gem"));
				Assert.Equal(10, PlayerData.Gem);
				Assert.Equal(player.ArtifactWindow.OrderBy(id => id), PlayerData.BuyableArtifactMetadataIDList.OrderBy(id => id));
			}
		}

		[Fact]
		public void ARowOpensItsDetailWhoseDestroyPaysBackAndShowsTheReward()
		{
			using (var server = Boot.Server())
			{
				var player = SignedIn(server, 0, 0, new[] { 1, 3 }, new[] { 2, 3 });
				Tap("Main/Canvas/BottomNavigation/ArtifactTabButton");
				Tap(Row);
				Assert.Equal("War Banner Lv.3", Boot.Text("Main/Canvas/DialogArtifactDetailPopUp/ArtifactNameText"));
				Tap("Main/Canvas/DialogArtifactDetailPopUp/DestroyButton");
				// the coins paid for levels 1 to 3 (15, 18, 23), half of them
				Assert.Equal("28", Boot.Text("Main/Canvas/DialogArtifactDestroyPopUp/Panel/RewardText"));

				Tap("Main/Canvas/DialogArtifactDestroyPopUp/DestroyButton");
				Assert.True(Boot.Until(() => GameObject.Find("Main/Canvas/DialogReward") != null, 10));
				Assert.Equal("28", Boot.Text("Main/Canvas/DialogReward/CountText"));
				Assert.Empty(player.Artifacts);
				Assert.Equal(28, player.GetCurrency("ancient_coin"));
				Assert.Empty(PlayerData.OwnedArtifacts);
				Assert.Equal(28, PlayerData.AncientCoin);
				Assert.Null(GameObject.Find(Row));
				Assert.Equal("You have no artifacts yet.", Boot.Text(Tab + "/EmptyText"));
			}
		}
	}
}
