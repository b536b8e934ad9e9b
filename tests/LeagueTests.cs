using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The league tab: the nickname, the leagues, the duel lobby, the duel and its result, the rankings, the
	/// rewards, the history and the honor shop.</summary>
	public class LeagueTests
	{
		const string Tab = "Main/Canvas/LeagueTab";
		const string Input = "Main/Canvas/DialogInputField";

		static PlayerData Data
		{
			get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
		}

		static bool Open(DialogType type)
		{
			// True while a dialog of that type is open.
			return Singleton.Normal<DialogManager>.Instance.IsActive(type);
		}

		/// <summary>Taps the league tab's button in the bottom navigation.</summary>
		static void EnterTab()
		{
			Assert.True(Player.Program.Tap("Main/Canvas/BottomNavigation/LeagueTabButton"));
			Boot.Frames(2);
		}

		/// <summary>Types the name into the nickname dialog and confirms it; waits for what follows.</summary>
		static void TypeNickname(string name)
		{
			Assert.True(Player.Program.Type(Input + "/InputText", name));
			Assert.True(Player.Program.Tap(Input + "/ConfirmButton"));
			// The server's answer is awaited before the frames that let the dialogs react.
			Boot.Until(() => !Engine.NetworkBusy, 10);
			Boot.Frames(2);
		}

		/// <summary>Hires the hero of the table id for the stored player, wearing the first weapon and accessory.</summary>
		static void Hire(GameServer.Server server, GameServer.PlayerState player, int metadataId)
		{
			// Ids come from the server's own counter, so they don't clash with the items it made.
			var hero = new GameServer.HeroState { Id = server.Players.NextId(), MetadataId = metadataId, IsHired = true };
			player.Heroes.Add(hero);
			// Weapon 28 and accessory 2001 are worn by the new hero (HeroId set), so they stay out
			// of the inventory.
			player.Equipments.Add(new GameServer.EquipmentState { Id = server.Players.NextId(), MetadataId = 28, HeroId = hero.Id });
			player.Equipments.Add(new GameServer.EquipmentState { Id = server.Players.NextId(), MetadataId = 2001, HeroId = hero.Id });
		}

		/// <summary>A player of the device (a new one when null) with a nickname and a second hero (a swordman), in the game.</summary>
		static GameServer.PlayerState Named(GameServer.Server server, string nickname, string device = null)
		{
			// A null device signs up a new player, and Last is that player.
			device = Boot.Game(device);
			var player = server.Players.All.Last();
			player.Nickname = nickname;
			// Hires only when fewer than two heroes are held, so calling it again for the same
			// player adds no third hero.
			if (player.Heroes.Count < 2) Hire(server, player, 21);
			// Signs in again so that the client loads the name and the hero.
			Boot.Game(device);
			return player;
		}

		/// <summary>A named player of a new device registered in league 1 with its two heroes, signed in again (the last
		/// sign-in on the device is the player's); the change lets the test set more of its state first.</summary>
		static GameServer.PlayerState Registered(GameServer.Server server, string nickname, System.Action<GameServer.PlayerState> change = null)
		{
			var device = Boot.Game();
			var player = Register(server, nickname, change);
			Boot.Game(device);
			return player;
		}

		/// <summary>The last player to sign up, named and registered in league 1 with its two heroes (it needn't sign in
		/// again: an opponent).</summary>
		static GameServer.PlayerState Register(GameServer.Server server, string nickname, System.Action<GameServer.PlayerState> change = null)
		{
			var player = server.Players.All.Last();
			player.Nickname = nickname;
			Hire(server, player, 21);
			// League 1 at 1000 points. The party is every hero held at this point.
			player.Leagues.Add(new GameServer.LeagueEntryState { LeagueId = 1, Round = 1, Elo = 1000, Party = player.Heroes.Select(h => h.Id).ToList() });
			// Runs after the entry exists, so the change can edit the league entry too.
			if (change != null) change(player);
			return player;
		}

		/// <summary>A new device's player, signed up: an opponent once registered.</summary>
		static GameServer.PlayerState Rival(GameServer.Server server, string nickname, System.Action<GameServer.PlayerState> change = null)
		{
			// Not signed in again: the next Boot.Game starts a new device, and this player stays
			// on the server as an opponent.
			Boot.Game();
			return Register(server, nickname, change);
		}

		/// <summary>Enters league 1 from its row of the league tab: the duel lobby opens.</summary>
		static DialogControllerSelectedLeagueInfo EnterLobby()
		{
			EnterTab();
			Assert.True(Boot.Until(() => Object.FindObjectsOfType<LeagueListItem>().Any(r => r.isActiveAndEnabled), 10));
			// The button's click is invoked directly, the same as a tap.
			Row(1).LeagueConfirm.onClick.Invoke();
			Assert.True(Boot.Until(() => Open(DialogType.SelectedLeagueInfo), 10));
			Boot.Frames(2);
			return Object.FindObjectOfType<DialogControllerSelectedLeagueInfo>();
		}

		/// <summary>Taps the method on the script of the dialog (as its button's wiring would) and waits for the server.</summary>
		static void TapAndWait(string path)
		{
			Assert.True(Player.Program.Tap(path));
			Boot.Frames(1);
			Boot.Until(() => !Engine.NetworkBusy, 10);
			Boot.Frames(2);
		}

		static LeagueListItem Row(int league)
		{
			// Single throws unless exactly one active row is of that league.
			return Object.FindObjectsOfType<LeagueListItem>().Single(r => r.isActiveAndEnabled && r.LeagueID == league);
		}

		[Fact]
		public void TheFirstVisitToTheLeagueTabAsksForANickname()
		{
			using (var server = Boot.Server())
			{
				Boot.Game();
				EnterTab();
				Assert.True(Open(DialogType.InputField));

				TypeNickname("Hunter");
				Assert.False(Open(DialogType.InputField));
				Assert.Equal("Hunter", server.Players.All.Single().Nickname);
				Assert.Equal("Hunter", Data.PlayerNickName);
				Assert.Equal("Hunter", Boot.Text(Tab + "/PlayerNickName"));
			}
		}

		[Fact]
		public void AnEmptyForbiddenOrTakenNicknameIsRefused()
		{
			using (var server = Boot.Server())
			{
				// another device's player has a name
				Boot.Game();
				server.Players.All.Single().Nickname = "Taken";
				Boot.Game();
				// Last is the second device's player, the one that names itself.
				var player = server.Players.All.Last();
				EnterTab();

				TypeNickname("   ");
				Assert.Equal("Enter a nickname", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				TypeNickname("Admin99");
				Assert.Contains("not allowed", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				// The lowercase form of the taken name is refused too, so names are compared
				// regardless of case.
				TypeNickname("taken");
				Assert.Equal("This name is already taken.", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				// After three refusals no name is stored, and the dialog stays open.
				Assert.Null(player.Nickname);
				Assert.True(Open(DialogType.InputField));
			}
		}
	
		[Fact]
		public void TheLeaguesAreListedAndThePlayerRegisters()
		{
			using (var server = Boot.Server())
			{
				var player = Named(server, "Hunter");
				EnterTab();
				Assert.True(Boot.Until(() => Object.FindObjectsOfType<LeagueListItem>().Count(r => r.isActiveAndEnabled) == 2, 10));
				var row = Row(1);
				Assert.Equal("Join", row.LeagueConfirmText.text);

				row.LeagueConfirm.onClick.Invoke();
				Assert.True(Boot.Until(() => Open(DialogType.Alert), 10));
				Assert.Equal(1, player.Leagues.Single().LeagueId);
				Assert.Equal(player.Heroes.Select(h => h.Id).ToList(), player.Leagues.Single().Party);
				// Once registered, the row's button turns from Join to Enter.
				Assert.Equal("Enter", row.LeagueConfirmText.text);
			}
		}
	
		[Fact]
		public void TheDuelLobbyShowsBothSidesChangesTheOpponentAndTheParty()
		{
			using (var server = Boot.Server())
			{
				Rival(server, "Rival");
				Rival(server, "Other");
				// A third hero (table id 32) and 100 gems. The party dialog's auto pick must take
				// that hero in.
				var player = Registered(server, "Hunter", p => { p.Currencies["gem"] = 100; Hire(server, p, 32); });
				var lobby = EnterLobby();
				Assert.Equal("Hunter", lobby.MyNickNameText.text);
				var first = lobby.OpponentNickNameText.text;
				Assert.Contains(first, new[] { "Rival", "Other" });
				Assert.Equal(2, lobby.EnemyHeroPanel.GetComponentsInChildren<HeroSlotBetter>().Length);

				// another opponent, for the gems the constant names
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickChangeOpponent");
				TapAndWait("Main/Canvas/DialogConfirmCost/OnClickOkButton");
				// Changing the opponent costs 10 gems: 100 − 10 = 90.
				Assert.Equal(90, player.GetCurrency("gem"));
				Assert.Equal(90, Data.Gem);
				Assert.NotEqual(first, lobby.OpponentNickNameText.text);

				// the duel party, made in the party dialog
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickPartyMakeBtn");
				Assert.True(Open(DialogType.OrganizeParty));
				var selector = Object.FindObjectOfType<UiHeroSelector>();
				selector.AutoButton.onClick.Invoke();
				selector.ConfirmButton.onClick.Invoke();
				Boot.Until(() => !Engine.NetworkBusy, 10);
				Boot.Frames(2);
				Assert.False(Open(DialogType.OrganizeParty));
				// The server's party must match the party the lobby shows.
				Assert.Equal(lobby.Data.League.PlayerInfo.heroes.Select(h => h.Id).ToList(), player.Leagues.Single().Party);
				Assert.Contains(player.Heroes[2].Id, player.Leagues.Single().Party);

				// the equipment an opponent's hero wears
				lobby.EnemyHeroPanel.GetComponentsInChildren<HeroSlotBetter>()[0]._mainButton.onClick.Invoke();
				Assert.True(Boot.Until(() => Open(DialogType.EquipmentsOfHero), 10));
			}
		}
	
		static BattleState Battle
		{
			get { return Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentBattle(); }
		}

		[Fact]
		public void TheDuelIsFoughtAndItsResultShown()
		{
			using (var server = Boot.Server())
			{
				Rival(server, "Rival");
				// a stronger party: the duel ends before its time is up
				var player = Registered(server, "Hunter", p => p.Heroes.ForEach(h => h.EnchantLevel = 20));
				EnterLobby();

				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickStartLeagueBattleButton");
				Assert.IsType<BattleStateLeague>(Battle);
				Assert.Equal(4, player.GetCurrency("league_ticket"));
				Assert.True(Open(DialogType.LeagueBattle));
				Assert.False(Open(DialogType.SelectedLeagueInfo));
				var hud = Object.FindObjectOfType<DialogControllerLeagueBattleInfo>();
				Assert.Equal(2, hud.PlayerDamagePanel.GetComponentsInChildren<LeagueBattleDamageMeterList>().Length);
				Assert.Equal(2, hud.EnemyDamagePanel.GetComponentsInChildren<LeagueBattleDamageMeterList>().Length);
				Assert.True(Boot.Until(() => hud.PlayerDamagePanel.GetComponentsInChildren<LeagueBattleDamageMeterList>().Any(m => m.DamageAmountText.text != "0")
					&& hud.EnemyDamagePanel.GetComponentsInChildren<LeagueBattleDamageMeterList>().Any(m => m.DamageAmountText.text != "0"), 60));

				// the duel ends: the server gives the points, the result dialog shows them, the normal battle resumes
				Assert.True(Boot.Until(() => Open(DialogType.ShowLeagueBattleResult), 90));
				var entry = player.Leagues.Single();
				Assert.Equal(1, entry.Win);
				// A win between equal points (1000 each) is worth 16: 1000 + 16 = 1016.
				Assert.Equal(1016, entry.Elo);
				Assert.Equal(10, player.GetCurrency("honor_coin"));
				var result = Object.FindObjectOfType<DialogControllerLeagueBattleResult>();
				Assert.Equal("Victory", result.TitleText.text);
				Assert.Equal("1016", result.ELOAmount.text);
				Assert.Contains("16", result.ELODiffAmount.text);
				Assert.False(Open(DialogType.LeagueBattle));
				// Once the duel ends, the battle goes back to the normal one.
				Assert.IsType<BattleStateNormal>(Battle);

				// a tap opens the chest: the reward; the confirm goes back to the lobby with the new points
				Player.Program.Tap("Main/Canvas/DialogShowLeagueBattleResult");
				Assert.True(Boot.Until(() => Open(DialogType.Reward), 5));
				TapAndWait("Main/Canvas/DialogShowLeagueBattleResult/OnClickConfirm");
				Assert.True(Open(DialogType.SelectedLeagueInfo));
				Assert.StartsWith("ELO 1016", Object.FindObjectOfType<DialogControllerSelectedLeagueInfo>().MyBattleRecord.text);
			}
		}
	
		/// <summary>The party-info dialog opened from a row shows the player's name; it is closed again.</summary>
		static void AssertPartyInfo(string nickname, int heroes)
		{
			Assert.True(Boot.Until(() => Open(DialogType.PartyInfo), 10));
			var info = Object.FindObjectOfType<DialogControllerPartyInfo>();
			Assert.Equal(nickname, info.UserNameText.text);
			// Only active hero slots count, so the number is the party's size.
			Assert.Equal(heroes, info.HeroSlots.Count(h => h.gameObject.activeSelf));
			TapAndWait("Main/Canvas/DialogPartyInfo/CloseButtonCallBack");
		}

		[Fact]
		public void TheRankingHallOfFameRewardsAndHistoryAreShown()
		{
			using (var server = Boot.Server())
			{
				// At 1050 points the rival ranks above the player's 1000.
				var rival = Rival(server, "Rival", p => { var e = p.Leagues.Single(); e.Elo = 1050; e.Win = 3; e.Lose = 1; });
				Registered(server, "Hunter", p => p.Leagues.Single().History.Add(new GameServer.LeagueDuelState
				{
					Won = true, OpponentId = rival.Id, EloDifference = 16, EndTime = GameServer.Players.Now().AddMinutes(-5),
				}));
				EnterLobby();

				// the ranking: the rival first, the player's own row below; a row opens the player's party
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickShowRanking");
				var ranking = Object.FindObjectOfType<DialogControllerLeagueRankingInfo>();
				var rows = ranking.RankingScrollRect.content.GetComponentsInChildren<LeagueRankingListItem>();
				Assert.Equal(new[] { "Rival", "Hunter" }, rows.Select(r => r.NickNameText.text));
				Assert.Equal("ELO 1050", rows[0].ELOPointText.text);
				// The player's own row is shown in green.
				Assert.Equal(Color.green, rows[1].NickNameText.color);
				Assert.Equal("Hunter", ranking.UserNickNameText.text);
				rows[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				AssertPartyInfo("Rival", 2);
				TapAndWait("Main/Canvas/DialogShowLeagueRanking/OnClickClose");

				// the hall of fame: the round's first, whose party a tap shows
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickShowHallOfFame");
				Assert.Equal("Hall of Fame", ranking.TitleText.text);
				rows = ranking.RankingScrollRect.content.GetComponentsInChildren<LeagueRankingListItem>();
				Assert.Equal("Rival", rows.Single().NickNameText.text);
				Assert.Equal("1", rows.Single().RankText.text);
				rows[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				AssertPartyInfo("Rival", 2);
				TapAndWait("Main/Canvas/DialogShowLeagueRanking/OnClickClose");

				// the rewards of the Platinum tier, with the tier's rates from the server
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickShowReward");
				TapAndWait("Main/Canvas/DialogShowLeagueReward/OnShowUpperRankingReward");
				var reward = Object.FindObjectOfType<DialogControllerShowLeagueReward>();
				Assert.Equal(new[] { "60", "30", "15" }, reward.RewardLists.Where(r => r.gameObject.activeSelf).Select(r => r.RewardAmount.text));
				Assert.Equal(new[] { "40", "20", "10" }, reward.RewardLists.Where(r => r.gameObject.activeSelf).Select(r => r.HonorCoinRewardAmount.text));
				Assert.Contains("~20%", reward.GetComponentsInChildren<UnityEngine.UI.Text>().Single(t => t.name == "PromoRateText").text);
				Assert.Contains(": 20~80%", reward.GetComponentsInChildren<UnityEngine.UI.Text>().Single(t => t.name == "RemainsRateText").text);
				TapAndWait("Main/Canvas/DialogShowLeagueReward/OnClickClose");

				// the history: the duel won against the rival
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickShowHistory");
				var history = Object.FindObjectOfType<DialogControllerShowLeagueBattleHistory>().HistoryScroll.content.GetComponentsInChildren<LeagueBattleHistoryListItem>().Single();
				Assert.Equal("Victory", history.BattleResultText.text);
				Assert.Equal("Rival", history.OpponentNickNameText.text);
				Assert.Equal("16", history.EloDiffText.text);
				history.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				AssertPartyInfo("Rival", 2);
			}
		}
	
		[Fact]
		public void AnHonorShopItemIsBoughtWithHonorCoins()
		{
			using (var server = Boot.Server())
			{
				var player = Registered(server, "Hunter", p => p.Currencies["honor_coin"] = 35);
				EnterTab();
				TapAndWait("Main/Canvas/LeagueTab/OnClickHonorShopButton");
				var items = Object.FindObjectsOfType<UIHonorShopItemList>().Where(i => i.isActiveAndEnabled).ToList();
				// Four items are on sale. The test reads the sword and the 10 gems.
				Assert.Equal(4, items.Count);
				var gems = items.Single(i => i.Name.text == "10 Gems");
				var sword = items.Single(i => i.Name.text == "Wooden Sword");
				Assert.True(gems.ShopItemBuyButton.interactable);
				Assert.True(sword.ShopItemBuyButton.interactable);

				// the sword for 30 of the 35 honor coins: the 10 gems can't be bought with what is left
				var held = player.Equipments.Select(e => e.Id).ToList();
				sword.ShopItemBuyButton.onClick.Invoke();
				Assert.True(Open(DialogType.ConfirmCost));
				TapAndWait("Main/Canvas/DialogConfirmCost/OnClickOkButton");
				// 35 − 30 = 5 honor coins left.
				Assert.Equal(5, player.GetCurrency("honor_coin"));
				var bought = player.Equipments.Single(e => !held.Contains(e.Id));
				Assert.Equal(1001, bought.MetadataId);
				// The bought sword is not worn and goes to the inventory.
				Assert.Equal(0, bought.HeroId);
				Assert.Equal(5, Data.HonorCoin);
				Assert.Equal(1001, Data.Inventory[bought.Id].MetadataID);
				Assert.True(Open(DialogType.Reward));
				// Five coins are too few for the gems, so their button turns off.
				Assert.False(gems.ShopItemBuyButton.interactable);
			}
		}

		/// <summary>Starts a duel from the lobby and plays it to its result; confirms the result: the lobby again.</summary>
		static DialogControllerLeagueBattleResult Duel()
		{
			TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickStartLeagueBattleButton");
			// A duel may take up to the 90 limit to reach its result.
			Assert.True(Boot.Until(() => Open(DialogType.ShowLeagueBattleResult), 90));
			return Object.FindObjectOfType<DialogControllerLeagueBattleResult>();
		}

		[Fact]
		public void AWinAndALossMoveThePointsAndTheTier()
		{
			using (var server = Boot.Server())
			{
				var rival = Rival(server, "Rival");
				// 1095 is just under Platinum's 1100, so one win crosses it.
				var player = Registered(server, "Hunter", p => { p.Heroes.ForEach(h => h.EnchantLevel = 20); p.Leagues.Single().Elo = 1095; });
				var entry = player.Leagues.Single();
				EnterLobby();
				// Below 1100 no tier name shows.
				Assert.Equal("", Object.FindObjectOfType<DialogControllerSelectedLeagueInfo>().LeagueTierText.text);

				// a win against a weaker side's points: a few points up, past Platinum's 1100
				var result = Duel();
				// A win against 1000 points from 1095 is worth 12, fewer than the 16 of an even
				// duel: 1095 + 12 = 1107, tier 1.
				Assert.Equal(1107, entry.Elo);
				Assert.Equal(1, entry.Tier);
				// The diff text has colour tags, which are stripped before the compare.
				Assert.Equal("▲12", StripColor(result.ELODiffAmount.text));
				TapAndWait("Main/Canvas/DialogShowLeagueBattleResult/OnClickConfirm");
				Assert.Equal("Platinum League", Object.FindObjectOfType<DialogControllerSelectedLeagueInfo>().LeagueTierText.text);

				// the rival grows much stronger: a loss against weaker points costs more, and the tier with them
				rival.Heroes.ForEach(h => h.EnchantLevel = 80);
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickClose");
				Row(1).LeagueConfirm.onClick.Invoke();
				Assert.True(Boot.Until(() => Open(DialogType.SelectedLeagueInfo), 10));
				result = Duel();
				// A loss against lower points costs 21: 1107 − 21 = 1086, which is below 1100, so
				// the tier is 0 again.
				Assert.Equal(1086, entry.Elo);
				Assert.Equal(0, entry.Tier);
				Assert.Equal("Defeat", result.TitleText.text);
				Assert.Equal("▼21", StripColor(result.ELODiffAmount.text));
				// The 10 coins all come from the win; the loss adds none.
				Assert.Equal(10, player.GetCurrency("honor_coin"));
			}
		}

		static string StripColor(string text)
		{
			// Removes every <...> tag and leaves the text between them.
			return System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
		}

		[Fact]
		public void ADuelWithoutTicketsBuysOneWithGemsAndIsRefusedWithTooFew()
		{
			using (var server = Boot.Server())
			{
				Rival(server, "Rival");
				var player = Registered(server, "Hunter", p => { p.Currencies["league_ticket"] = 0; p.Currencies["gem"] = 40; });
				EnterLobby();

				// 40 gems: the ticket's 50 are refused, no duel
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickStartLeagueBattleButton");
				TapAndWait("Main/Canvas/DialogConfirmCost/OnClickOkButton");
				Assert.Equal("Not enough gems.", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				// With 40 gems the 50-gem ticket is refused, and nothing is spent or given.
				Assert.Equal(40, player.GetCurrency("gem"));
				Assert.Equal(0, player.GetCurrency("league_ticket"));
				Assert.IsType<BattleStateNormal>(Battle);

				// 60 gems: the ticket is bought and the duel starts with it
				player.Currencies["gem"] = 60;
				TapAndWait("Main/Canvas/DialogSelectedLeagueInfo/OnClickStartLeagueBattleButton");
				TapAndWait("Main/Canvas/DialogConfirmCost/OnClickOkButton");
				// 60 − 50 = 10. The bought ticket goes into the duel at once, so 0 are held.
				Assert.Equal(10, player.GetCurrency("gem"));
				Assert.Equal(10, Data.Gem);
				Assert.Equal(0, player.GetCurrency("league_ticket"));
				Assert.True(player.Leagues.Single().DuelStarted);
				Assert.IsType<BattleStateLeague>(Battle);

				// the server forgets the duel: its end is refused, and the normal battle comes back without a result
				player.Leagues.Single().DuelStarted = false;
				Assert.True(Boot.Until(() => Battle is BattleStateNormal, 90));
				Assert.False(Open(DialogType.LeagueBattle));
				Assert.False(Open(DialogType.ShowLeagueBattleResult));
			}
		}
	}
}
