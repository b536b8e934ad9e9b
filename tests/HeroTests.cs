/*
 * Hero features are tested end to end. Each test starts an in-process server with Boot.Server and
 * the client with Boot.Game, seeds the single stored player through Boot.Change, then taps scene
 * paths and checks both the server's stored state and the client's PlayerData. Tap fails the test
 * on a missed path and then runs one frame, so a check right after it sees the UI's reaction.
 * Replies that come back from the server are awaited with Boot.Until instead. Hero adds heroes to
 * the stored player, and Row reads the data context of a hero-tab row.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The hero jobs: the party tab, the hero tab, the hero detail, talents and rebirth.</summary>
	public class HeroTests
	{
		/// <summary>
		/// Prefix of the party tab's member slots; a member is addressed under it as PartyMember0,
		/// PartyMember1 and so on.
		/// </summary>
		const string Party = "Main/Canvas/PartyTab/Layout/";

		/// <summary>
		/// The client's copy of the player, read afresh from the MainGameManager singleton on each
		/// use, so every check sees what the client holds at that moment.
		/// </summary>
		static PlayerData Data
		{
			get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
		}

		/// <summary>
		/// True only when a dialog is current and it is of the given type; with no dialog open it
		/// returns false.
		/// </summary>
		static bool IsOpen(DialogType type)
		{
			var current = Singleton.Normal<DialogManager>.Instance.CurrentDialog;
			return current != null && current.DialogType == type;
		}

		/// <summary>
		/// The path doubles as the failure message, so a tap that finds nothing names the object it
		/// missed. The frame afterwards lets the handler's UI changes show before the caller's next
		/// check.
		/// </summary>
		static void Tap(string path)
		{
			Assert.True(Player.Program.Tap(path), path);
			Boot.Frames(1);
		}

		/// <summary>
		/// Expects exactly one player on the server, since Single throws otherwise. The hero and
		/// each of its equipments take their ids from the same server counter, NextId. The state is
		/// returned so the caller can set soul stones or read the id.
		/// </summary>
		static HeroState Hero(Server server, int metadataId, bool hired)
		{
			var player = server.Players.All.Single();
			var hero = new HeroState { Id = server.Players.NextId(), MetadataId = metadataId, IsHired = hired };
			player.Heroes.Add(hero);
			// a hired hero wears what it came with: a wooden sword and a leather bracelet
			if (hired)
				foreach (var equipment in new[] { 1001, 2001 })
					player.Equipments.Add(new EquipmentState { Id = server.Players.NextId(), MetadataId = equipment, HeroId = hero.Id });
			return hero;
		}

		/// <summary>
		/// Row(1) reads the context bound at "Main/Canvas/HeroTab/Heroes/Item1"; the cast fails if
		/// that object carries another context type.
		/// </summary>
		static Ignite.DataBind.Data.HeroDataContext Row(int index)
		{
			return (Ignite.DataBind.Data.HeroDataContext)Slash.Unity.DataBind.Core.Presentation.ContextHolder.Of(GameObject.Find(HeroRows + index)).Context;
		}

		const string HeroRows = "Main/Canvas/HeroTab/Heroes/Item";

		[Fact]
		public void TheHeroTabHiresAHeroForItsSoulStonesAndOpensItsDetail()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				HeroState archer = null, mage = null;
				// The archer (table 32) gets 25 soul stones and the mage (table 53) 30, neither
				// hired, so the tab shows one hirable row and one short row next to the hired
				// knight.
				Boot.Change(server, device, p =>
				{
					archer = Hero(server, 32, false);
					archer.SoulStone = 25;
					mage = Hero(server, 53, false);
					mage.SoulStone = 30;
				});
				Tap("Main/Canvas/BottomNavigation/HeroTabButton");
				// Row 0 is the knight the player starts with. The archer's "25/20" means 25 held
				// against 20 needed, which is why it can hire while the mage can't.
				Assert.Equal("Knight", Row(0).Name);
				Assert.True(Row(0).IsHired);
				Assert.Equal(32, Row(1).TableId);
				Assert.True(Row(1).CanHire);
				Assert.Equal("25/20", Row(1).SoulStoneText);
				Assert.Equal(53, Row(2).TableId);
				Assert.False(Row(2).CanHire);

				Tap(HeroRows + "1/OnHireButtonClicked");
				// The hire is done on the server, so the test waits for the client's copy to turn
				// hired. On the server, 25 - 20 leaves 5 soul stones, and the hired hero has two
				// equipments.
				Assert.True(Boot.Until(() => Data.GetHirableCharacterDataByTableID(32).IsHired, 10));
				var stored = server.Players.All.Single().Heroes.Single(h => h.MetadataId == 32);
				Assert.True(stored.IsHired);
				Assert.Equal(5, stored.SoulStone);
				Assert.Equal(2, server.Players.All.Single().Equipments.Count(e => e.HeroId == stored.Id));
				Assert.NotNull(Data.GetHirableCharacterDataByTableID(32).EquippedWeaponID);
				Assert.True(Row(1).IsHired);

				// short of soul stones (10 + 10 + 20 for a grade 3 hero), the hire is refused
				Tap(HeroRows + "2/OnHireButtonClicked");
				// A condition that is never true makes Boot.Until wait out its limit, giving the
				// refused request time to come back; a refusal changes nothing to wait for.
				Boot.Until(() => false, 2);
				Assert.False(server.Players.All.Single().Heroes.Single(h => h.MetadataId == 53).IsHired);
				// Both the hire flag and the 30 soul stones are left as they were.
				Assert.Equal(30, server.Players.All.Single().Heroes.Single(h => h.MetadataId == 53).SoulStone);
				Assert.False(Data.GetHirableCharacterDataByTableID(53).IsHired);

				// the detail opens with no exception logged: its parts first turn off after its Init
				Singleton.Normal<DialogManager>.Instance.PopAllDialogs();
				// Console output is captured while the detail opens. The original writer is put
				// back in finally, so a failing tap doesn't leave the console redirected for later
				// tests.
				var log = new System.IO.StringWriter();
				var console = System.Console.Out;
				System.Console.SetOut(log);
				try { Tap(HeroRows + "1/OnHeroIconClicked"); }
				finally { System.Console.SetOut(console); }
				Assert.True(IsOpen(DialogType.HeroDetail));
				Assert.DoesNotContain("Exception", log.ToString());
			}
		}

		const string Detail = "Main/Canvas/DialogHeroDetail/";

		/// <summary>
		/// Waits for the client's enchant level to reach the given value; on timeout the message
		/// reports the level actually reached. Returns the level it waited for.
		/// </summary>
		static int Level(HirableHeroData hero, int level)
		{
			Assert.True(Boot.Until(() => hero.EnchantLevel == level, 10), "enchant level " + hero.EnchantLevel);
			return level;
		}

		[Fact]
		public void TheHeroDetailEnchantsPromotesEvolvesAndChangesEquipment()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				EquipmentState sword = null;
				Boot.Change(server, device, p =>
				{
					// The 1000 gems cover the 500-gem evolve, and the 5 soul stones and 10 human
					// group stones cover a promote that takes 5 of each.
					p.Currencies["rune_stone"] = 1e7;
					p.Currencies["gem"] = 1000;
					p.Currencies["group_soul_stone_human"] = 10;
					p.Heroes[0].SoulStone = 5;
					// the iron sword is the one equipment the knight may change to
					p.Equipments.RemoveAll(e => e.HeroId == 0);
					sword = new EquipmentState { Id = server.Players.NextId(), MetadataId = 1002 };
					p.Equipments.Add(sword);
				});
				// stored is the server's hero and knight the client's; the checks below compare
				// the two after each reply.
				var stored = server.Players.All.Single().Heroes[0];
				var knight = Data.GetHirableCharacterDataByID(stored.Id);
				Tap(Party + "PartyMember0/ButtonHeroIcon");
				Assert.True(IsOpen(DialogType.HeroDetail));
				// The first enchant costs 10 rune stones, which the payment of 1e7 - 10 below
				// confirms.
				Assert.Equal("10", Boot.Text(Detail + "HeroDetailTab_Statistics/RunstoneText"));

				// enchant x1, x10 (the drag shows x10 and x100), x100: rune stones by the table's cost
				Tap(Detail + "HeroDetailTab_Statistics/_enchantBtn");
				Level(knight, 1);
				Assert.Equal(1e7 - 10, server.Players.All.Single().GetCurrency("rune_stone"));
				Tap(Detail + "HeroDetailTab_Statistics/AdvancedButtonOn");
				// The cost of ten levels is read from the client's table while the knight is still
				// at level 1, before the tap moves the level it is counted from. Level 1 + 10
				// gives 11, then 11 + 100 gives 111.
				var ten = knight.GetEnchantCost(10);
				Tap(Detail + "HeroDetailTab_Statistics/_enchantBtnTen");
				Level(knight, 11);
				Assert.Equal(1e7 - 10 - ten, server.Players.All.Single().GetCurrency("rune_stone"));
				// The client's rune stone balance matches the server's once the reply is in.
				Assert.Equal(1e7 - 10 - ten, Data.CurrencyMap[COST_TYPE.RUNE_STONE].value);
				Tap(Detail + "HeroDetailTab_Statistics/_enchantBtnHundred");
				Level(knight, 111);
				Assert.Equal(111, stored.EnchantLevel);

				// promote: 5 soul stones and 5 of the 10 human group stones, after the confirm
				Tap(Detail + "_heroDetailChild/_promoteBtn");
				Assert.True(IsOpen(DialogType.Confirm));
				Tap("Main/Canvas/DialogConfirm/OkButton");
				// Promotion moves the knight to table id 12. The human group stones drop from 10
				// to 5, the soul stones from 5 to 0, and the grade text shows 2.
				Assert.True(Boot.Until(() => knight.TableId == 12, 10));
				Assert.Equal(5, server.Players.All.Single().GetCurrency("group_soul_stone_human"));
				Assert.Equal(0, stored.SoulStone);
				Assert.Equal("2", Boot.Text(Detail + "_heroDetailChild/GradeText"));

				// evolve for 500 gems
				Tap(Detail + "HeroDetailTab_Statistics/EvolveBtn");
				Assert.True(IsOpen(DialogType.Evolve));
				Boot.Frames(1);
				Tap("Main/Canvas/DialogEvolve/EvolveBtn");
				// Evolving moves the table id from 12 to 19, and the stored MetadataId follows it.
				// Gems go from 1000 to 500, and the evolve dialog is closed.
				Assert.True(Boot.Until(() => knight.TableId == 19, 10));
				Assert.Equal(500, Data.Gem);
				Assert.Equal(19, stored.MetadataId);
				Assert.False(Singleton.Normal<DialogManager>.Instance.IsActive(DialogType.Evolve));

				// the skill tab: the hero's skills but the basic ones, with their cooldowns
				Tap(Detail + "HeroSkillToggle");
				Assert.NotEqual("", Boot.Text(Detail + "HeroDetailTab_Skill/Skill0/_titleText"));
				// GameObject.Find returns only active objects, so null here shows the statistics
				// tab was switched off when the skill tab opened.
				Assert.Null(GameObject.Find(Detail + "HeroDetailTab_Statistics"));

				// the equipment tab: change the weapon for the iron sword; the item opens its info
				Tap(Detail + "HeroEquipToggle");
				Assert.Equal("Wooden Sword", Boot.Text(Detail + "HeroDetailTab_Equipment/weaponItem/nameText"));
				Tap(Detail + "HeroDetailTab_Equipment/weaponItem/changeButton");
				Assert.True(IsOpen(DialogType.ChangeEquipment));
				Tap("Main/Canvas/DialogChangeEquipment/Equipments/Item0/OnClicked");
				Tap("Main/Canvas/DialogChangeEquipment/OnChangeButtonClicked");
				// The equip is awaited on the client; on the server, the iron sword's HeroId then
				// holds the knight's id.
				Assert.True(Boot.Until(() => knight.EquippedWeaponID == sword.Id, 10));
				Assert.Equal(stored.Id, sword.HeroId);
				// The change dialog is popped directly so the detail shows again, and a frame lets
				// its weapon name turn to the iron sword.
				Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ChangeEquipment);
				Boot.Frames(1);
				Assert.Equal("Iron Sword", Boot.Text(Detail + "HeroDetailTab_Equipment/weaponItem/nameText"));
				Tap(Detail + "HeroDetailTab_Equipment/weaponItem/equipmentButton");
				Assert.True(IsOpen(DialogType.EquipmentInfoPopUp));
			}
		}

		/// <summary>
		/// Polls with a limit of 20 until TryGetInstnace yields the hero's battle character, then
		/// returns it.
		/// </summary>
		static CharacterBase Instance(HirableHeroData hero)
		{
			CharacterBase instance = null;
			Assert.True(Boot.Until(() => hero.TryGetInstnace(out instance), 20));
			return instance;
		}

		[Fact]
		public void TalentsAreAddedLevelledUpAndChangedAndApplyInBattle()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				Tap(Party + "PartyMember0/ButtonHeroIcon");
				// Before the seed below sets AccrueRebirth to 1, the talent toggle isn't
				// interactable.
				Assert.False(GameObject.Find(Detail + "HeroTalentToggle").GetComponent<UnityEngine.UI.Toggle>().interactable);

				Boot.Change(server, device, p =>
				{
					p.AccrueRebirth = 1;
					p.Heroes[0].EnchantLevel = 10;
					p.Currencies["rune_stone"] = 1000;
					p.Currencies["gem"] = 1000;
				});
				var stored = server.Players.All.Single();
				var knight = Data.GetHirableCharacterDataByID(stored.Heroes[0].Id);
				Tap(Party + "PartyMember0/ButtonHeroIcon");
				Tap(Detail + "HeroTalentToggle");
				// A local constant: inside this test, Row names the talent row's path, not the Row
				// method above.
				const string Row = Detail + "HeroDetailTab_Talent/content/UiTalentListItem/";
				Assert.Equal("A talent can be added", Boot.Text(Row + "_specialDesc"));

				// add: the first talent of enchant level 10, for its open cost
				Tap(Row + "_frameButton");
				Assert.True(IsOpen(DialogType.TalentAdd));
				Tap("Main/Canvas/DialogTalentAdd/Items/Item0/SubmitMessage");
				Tap("Main/Canvas/DialogConfirmCost/OkButton");
				Assert.True(Boot.Until(() => stored.Talents.Count == 1, 10));
				// Adding the talent costs 100 of the 1000 rune stones. The battle character then
				// holds one talent with one hit-res modifier.
				Assert.Equal(900, stored.GetCurrency("rune_stone"));
				Assert.True(Boot.Until(() => !Singleton.Normal<DialogManager>.Instance.IsActive(DialogType.TalentAdd), 5));
				var talents = Instance(knight).talentController.Talents;
				Assert.Single(talents);
				Assert.Single(talents[0]._hitresModifiers);

				// level up: ceil(20 x 1.15) rune stones
				Tap(Row + "_upgradeButton");
				Tap("Main/Canvas/DialogConfirmCost/OkButton");
				Assert.True(Boot.Until(() => stored.Talents[0].Level == 2, 10));
				// ceil(20 x 1.15) = 23 rune stones, so 900 - 23 = 877 on the server, then awaited
				// on the client.
				Assert.Equal(877, stored.GetCurrency("rune_stone"));
				Assert.True(Boot.Until(() => Data.CurrencyMap[COST_TYPE.RUNE_STONE].value == 877, 5));

				// change: the second talent is opened for its open cost, then the first chosen again for the change cost
				Tap(Row + "_frameButton");
				Assert.True(IsOpen(DialogType.TalentChange));
				Tap("Main/Canvas/DialogTalentChange/Items/Item1/SubmitMessage");
				Tap("Main/Canvas/DialogConfirmCost/OkButton");
				// The second talent is opened and becomes the selected one, and the first is
				// deselected. The server keeps both, while the battle character holds only the
				// selected one.
				Assert.True(Boot.Until(() => stored.Talents.Count == 2 && stored.Talents[1].IsSelected && !stored.Talents[0].IsSelected, 10));
				// the client takes the change on the server's reply
				Assert.True(Boot.Until(() => Instance(knight).talentController.Talents.Count == 1 && Instance(knight).talentController.Talents[0]._skillAdders.Count == 1, 10));
				Tap(Row + "_frameButton");
				Tap("Main/Canvas/DialogTalentChange/Items/Item0/SubmitMessage");
				Tap("Main/Canvas/DialogConfirmCost/OkButton");
				// Choosing the first talent again opens nothing new, so it costs the change price:
				// 100 of the 1000 gems, leaving 900. The battle character goes back to the first
				// talent's one hit-res modifier.
				Assert.True(Boot.Until(() => stored.Talents[0].IsSelected, 10));
				Assert.Equal(900, stored.GetCurrency("gem"));
				Assert.True(Boot.Until(() => Instance(knight).talentController.Talents.Count == 1 && Instance(knight).talentController.Talents[0]._hitresModifiers.Count == 1, 10));
			}
		}

		[Fact]
		public void RebirthPaysItsRuneStonesAndStartsTheBattleAgainAtStageOne()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// below the stage rebirth needs, the dialog refuses
				Tap("Main/Canvas/PartyTab/RebirthButton");
				Assert.True(IsOpen(DialogType.Rebirth));
				// The refusal is a fade alert, and the server's rebirth count stays 0.
				Tap("Main/Canvas/DialogRebirth/RebirthButton");
				Assert.True(IsOpen(DialogType.FadeAlert));
				Assert.Equal(0, server.Players.All.Single().AccrueRebirth);

				int swordman = 0;
				Boot.Change(server, device, p =>
				{
					// Stage 35 lets the rebirth go through, and the swordman (table 21) is hired
					// so it can join the party.
					p.Stage = 35;
					p.HighestStage = 34;
					p.Currencies["gem"] = 1000;
					swordman = Hero(server, 21, true).Id;
				});
				var stored = server.Players.All.Single();
				var knight = stored.Heroes[0].Id;
				Tap("Main/Canvas/PartyTab/RebirthButton");
				// The reward is floor(10 x 1.02^35). 1.02^35 is about 1.9999, so 10 times it is
				// about 19.999 and the floor is 19. The dialog shows the unfloored amount,
				// formatted by BigNumberToString and followed by a space.
				var reward = System.Math.Floor(10 * System.Math.Pow(1.02, 35));
				Assert.StartsWith(StringUtil.BigNumberToString(10 * System.Math.Pow(1.02, 35)) + " ", Boot.Text("Main/Canvas/DialogRebirth/RunestoneRewardText"));

				// the party it starts with: the swordman joins in the organize-party dialog
				Tap("Main/Canvas/DialogRebirth/MakePartyButton");
				Assert.True(IsOpen(DialogType.OrganizeParty));
				Tap("Main/Canvas/DialogOrganizeParty/_uiHeroSelector/_scroll/content/HeroSlot/_mainButton");
				Tap("Main/Canvas/DialogOrganizeParty/_uiHeroSelector/ConfirmButton");
				Assert.False(Singleton.Normal<DialogManager>.Instance.IsActive(DialogType.OrganizeParty));

				// the rebirth that pays twice, for 100 gems
				Tap("Main/Canvas/DialogRebirth/BuffedRebirthBtn");
				Tap("Main/Canvas/DialogConfirmCost/OkButton");
				Assert.True(Boot.Until(() => stored.AccrueRebirth == 1, 10));
				// The buffed rebirth pays twice the reward, 2 x 19 = 38 rune stones, for 100 of
				// the 1000 gems, and puts the stored player back at stage 1.
				Assert.Equal(2 * reward, stored.GetCurrency("rune_stone"));
				Assert.Equal(900, stored.GetCurrency("gem"));
				Assert.Equal(1, stored.Stage);
				// The rebirth animation opens, then every dialog closes; only then are the
				// client's rune stones, achievement count, party and saved stage checked.
				Assert.True(Boot.Until(() => IsOpen(DialogType.RebirthAnimation), 5));
				Assert.True(Boot.Until(() => Singleton.Normal<DialogManager>.Instance.IsEmpty, 10));
				Assert.Equal(2 * reward, Data.RuneStone);
				Assert.Equal(1, Data.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH]);
				// The party the rebirth started with: the knight, then the swordman added in the
				// organize-party dialog.
				Assert.Equal(new[] { knight, swordman }, Data.NormalBattlePartyMemberIDList);
				Assert.Equal(1, PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage));
				// The stage text is awaited, with the text itself as the failure message.
				Assert.True(Boot.Until(() => Boot.Text("Main/Canvas/StageProcessivity/ProcessivityText").StartsWith("Stage 1\n"), 20), Boot.Text("Main/Canvas/StageProcessivity/ProcessivityText"));
			}
		}

		/// <summary>Short of rune stones the enchant stays off and a tap pays nothing; a promotion to the top grade
		/// opens the max-grade dialog, and there the promote button says MAX.</summary>
		[Fact]
		public void EnchantNeedsTheRuneStonesAndTheTopGradeIsCelebrated()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				HeroState lancer = null;
				Boot.Change(server, device, p =>
				{
					// Nine rune stones are below the lancer's first enchant cost, and its 200 soul
					// stones pay a promotion from table 75 to 76, the top grade.
					p.Currencies["rune_stone"] = 9;
					lancer = Hero(server, 75, true);
					lancer.SoulStone = 200;
				});
				var stored = server.Players.All.Single();
				var hero = Data.GetHirableCharacterDataByID(lancer.Id);
				// The detail is pushed directly with the lancer's table id, 75, rather than opened
				// by a tap.
				Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataHeroDetail(75, DialogDataHeroDetail.DISPLAY_FROM.HEROTAB, DialogDataHeroDetail.DISPLAY_STATE.STATISTICS));
				Boot.Frames(1);
				Assert.Equal(StringUtil.BigNumberToString(hero.GetEnchantCost(1)), Boot.Text(Detail + "HeroDetailTab_Statistics/RunstoneText"));
				// The enchant button isn't interactable, and tapping it anyway leaves the level at
				// 0 and the 9 rune stones unchanged.
				Assert.False(GameObject.Find(Detail + "HeroDetailTab_Statistics/_enchantBtn").GetComponent<UnityEngine.UI.Button>().interactable);
				Tap(Detail + "HeroDetailTab_Statistics/_enchantBtn");
				Boot.Until(() => false, 1);
				Assert.Equal(0, lancer.EnchantLevel);
				Assert.Equal(9, stored.GetCurrency("rune_stone"));

				Tap(Detail + "_heroDetailChild/_promoteBtn");
				Assert.True(Boot.Until(() => IsOpen(DialogType.MaxGradeHero), 10));
				// The promotion takes all 200 soul stones. The max-grade dialog's OK button then
				// returns to the detail.
				Assert.Equal(76, lancer.MetadataId);
				Assert.Equal(0, lancer.SoulStone);
				Assert.Equal("MAX", Boot.Text(Detail + "_heroDetailChild/PromoteButtonText"));
				Tap("Main/Canvas/DialogMaxGradeHero/OkButton");
				Assert.True(IsOpen(DialogType.HeroDetail));
			}
		}

		/// <summary>Short of gold, the level-ups stay off and a tap changes nothing; "Level Up All" held repeats until released.</summary>
		[Fact]
		public void LevelUpsNeedTheGoldAndHoldingLevelUpAllRepeats()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// The knight is the first party member. With no gold at the start, its x10 button
				// is off and a tap on it leaves level 1.
				var knight = Data.NormalBattlePartyMemberIDList[0];
				Tap(Party + "PartyMember0/OnActivateUpgradeButtons");
				var ten = GameObject.Find(Party + "PartyMember0/ButtonLevelUpTen").GetComponent<UnityEngine.UI.Button>();
				Assert.False(ten.interactable);
				Tap(Party + "PartyMember0/ButtonLevelUpTen");
				Assert.Equal(1, Data.GetHirableCharacterDataByID(knight).CurrentLevel);

				Boot.Change(server, device, p => p.Currencies["gold"] = 1e12);
				// The press and the release of the Level Up All button are sent as separate taps
				// 30 frames apart, standing for a held press. Reaching level 3 or more shows the
				// level-up repeated; the level staying put over 30 more frames shows the repeat
				// stopped on release.
				Tap("Main/Canvas/PartyTab/OnClickDownAllLevelUpButton");
				Boot.Frames(30);
				Tap("Main/Canvas/PartyTab/OnClickUpAllLevelUpButton");
				var level = Data.GetHirableCharacterDataByID(knight).CurrentLevel;
				Assert.True(level >= 3, "level " + level);
				Boot.Frames(30);
				Assert.Equal(level, Data.GetHirableCharacterDataByID(knight).CurrentLevel);
			}
		}

		[Fact]
		public void ThePartyTabLevelsUpByTensAndHundredsAndAddsAFreeHero()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				// The second member slot is locked and no hired hero is free to add, so the fade
				// alert says so.
				Tap(Party + "PartyMember1/_lockPanel");
				Assert.True(IsOpen(DialogType.FadeAlert));
				Assert.Equal("There is no hero to add.", Boot.Text("Main/Canvas/DialogFadeAlert/TextMessage"));

				int swordman = 0;
				Boot.Change(server, device, p =>
				{
					p.Currencies["gold"] = 1e12;
					swordman = Hero(server, 21, true).Id;
				});
				var knight = Data.NormalBattlePartyMemberIDList[0];
				// Four single taps take the knight from 1 to 5.
				Tap(Party + "PartyMember0/ButtonLevelUp");
				Assert.Equal(2, Data.GetHirableCharacterDataByID(knight).CurrentLevel);
				for (int i = 0; i < 3; i++) Tap(Party + "PartyMember0/ButtonLevelUp");
				var gold = Data.Gold;
				// Enumerable.Range(5, 10) is levels 5 to 14, the ten level-ups from 5 to 15, each
				// priced by HeroLevelUpPrice at the level it starts from. The gold checks compare
				// to 3 decimal places.
				var price = Enumerable.Range(5, 10).Sum(level => Calculator.HeroLevelUpPrice(level));
				Tap(Party + "PartyMember0/ButtonLevelUpTen");
				Assert.Equal(15, Data.GetHirableCharacterDataByID(knight).CurrentLevel);
				Assert.Equal(gold - price, Data.Gold, 3);
				gold = Data.Gold;
				// Likewise, levels 15 to 114 price the x100 step. A single Level Up All tap then
				// raises one level, 115 to 116, for the price at 115.
				Tap(Party + "PartyMember0/ButtonLevelUpHundred");
				Assert.Equal(115, Data.GetHirableCharacterDataByID(knight).CurrentLevel);
				Assert.Equal(gold - Enumerable.Range(15, 100).Sum(level => Calculator.HeroLevelUpPrice(level)), Data.Gold, 3);
				gold = Data.Gold;
				Tap("Main/Canvas/PartyTab/AllLevelUpBtn");
				Assert.Equal(116, Data.GetHirableCharacterDataByID(knight).CurrentLevel);
				Assert.Equal(gold - Calculator.HeroLevelUpPrice(115), Data.Gold, 3);

				// taps 3 s apart, once the x10 and x100 have closed, never open them
				Boot.Frames(180);
				for (int i = 0; i < 5; i++)
				{
					Tap(Party + "PartyMember0/ButtonLevelUp");
					Boot.Frames(90);
				}
				// Null from GameObject.Find means the x10 button is inactive after the last tap.
				Assert.Null(GameObject.Find(Party + "PartyMember0/ButtonLevelUpTen"));

				Tap(Party + "PartyMember1/_lockPanel");
				Assert.True(IsOpen(DialogType.AddPartyMember));
				// The swordman hired in the seed is offered in the add dialog. After the confirm,
				// the party is the knight then the swordman, and slot 1 shows the swordman's name.
				Tap("Main/Canvas/DialogAddPartyMember/_partyScroll/NewPartyMemberListItem(Clone)/SpawnButton");
				Assert.True(IsOpen(DialogType.Confirm));
				Tap("Main/Canvas/DialogConfirm/OkButton");
				Assert.Equal(new[] { knight, swordman }, Data.NormalBattlePartyMemberIDList);
				Assert.False(Singleton.Normal<DialogManager>.Instance.IsActive(DialogType.AddPartyMember));
				Assert.Equal("Swordman", Boot.Text(Party + "PartyMember1/_nameText"));

				Tap(Party + "PartyMember1/ButtonHeroIcon");
				Assert.True(IsOpen(DialogType.HeroDetail));
			}
		}
	}
}
