using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The battle's jobs as a player reaches them: the intro played through, the player skills, the angel and
	/// the fade alerts; then the rules they rest on.</summary>
	public class BattleTests
	{
		const string CutScene = "Main/Canvas/DialogCutsceneEvent";
		const string Stage = "Main/Canvas/StageProcessivity/ProcessivityText";

		static BattleManager Battle { get { return Singleton.MonoBehaviour<BattleManager>.Instance; } }

		/// <summary>The text of the overlay tutorial's page on show; null when none is.</summary>
		static string TutorialPage()
		{
			var page = Object.FindObjectsOfType<OverLayPageController>().FirstOrDefault(p => p.gameObject.activeInHierarchy);
			return page == null ? null : page.Texts[0].text;
		}

		[Fact]
		public void TheIntroPlaysItsCutSceneAndTutorialsThroughIntoStageOne()
		{
			using (Boot.Server())
			{
				var device = Boot.NewFolder();
				Boot.Start("loading", device);
				Assert.True(Boot.Until(Boot.InGame, 120));
				Assert.IsType<BattleStateIntro>(Battle.GetCurrentBattle());

				// each line is typed whole, then tapped on; each tutorial page is tapped on
				var lines = new List<string>();
				var portraits = new List<int>();
				var pages = new List<string>();
				var enemies = new HashSet<int>();
				string thunderAfter = null;
				Assert.True(Boot.Until(() =>
				{
					foreach (var enemy in Battle.EnemyInstances) if (enemy != null) enemies.Add(enemy.TableId);
					if (thunderAfter == null && Battle.GetSkillState(PlayerSkill.TYPE.INTROTHUNDER) == PlayerSkill.State.ACTIVATE_ETERNAL) thunderAfter = lines.Last();
					if (GameObject.Find(CutScene + "/ConversationSet/NextButton") != null)
					{
						lines.Add(Boot.Text(CutScene + "/ConversationSet/ConversationText"));
						portraits.Add(Enumerable.Range(0, 2).Count(i => GameObject.Find(CutScene + "/ConversationSet/Portrait" + i) != null));
						Boot.Frames(20);
						Player.Program.Tap(CutScene + "/WholeCutsceneButton");
						Boot.Frames(1);
					}
					else if (GameObject.Find("NextButton") != null && !string.IsNullOrEmpty(TutorialPage()) && TutorialPage() != pages.LastOrDefault())
					{
						pages.Add(TutorialPage());
						Player.Program.Tap("NextButton");
					}
					return Battle.GetCurrentBattle() is BattleStateNormal && GameObject.Find("NextButton") == null && pages.Count == 4;
				}, 300));

				Assert.Equal(new[] { "The Dark Lord's castle at last. Stay together!", "Fools. None who enter my hall leave it.", "Break through his guards. Now!",
					"Heaven, lend us your thunder!", "The heavens answer!", "Enough. Let this world fall with you.", "..." }, lines);
				Assert.Equal(new[] { 1, 2, 1, 1, 1, 1, 0 }, portraits);
				Assert.Equal("Heaven, lend us your thunder!", thunderAfter);
				// the first wave beaten, the second came
				Assert.Subset(enemies, new HashSet<int> { 826, 827, 828, 829, 824 });
				Assert.Equal(new[] { "This is the thunder of the heavens. From stage 10, call it from the party tab.",
					"While the thunder falls, tap the battlefield: each strike gathers the coins on the ground.",
					"Quests earn gold even while you fight. Open the quest tab to start one.",
					"Spend gold to level quests up: the gold they bring grows with each level." }, pages);
				Assert.True(PlayerPrefsX.GetBool("OverlayTutorial_LIGHTINING", false));
				Assert.True(PlayerPrefsX.GetBool("OverlayTutorial_QUEST", false));
				Assert.Equal("Stage 1\n1 / 5", Boot.Text(Stage));
				Assert.NotEqual(PlayerSkill.State.ACTIVATE_ETERNAL, Battle.GetSkillState(PlayerSkill.TYPE.INTROTHUNDER));

				// started again, the player goes straight to the stages
				Boot.Start("loading", device);
				Assert.True(Boot.Until(Boot.InGame, 120));
				Boot.Frames(30);
				Assert.IsType<BattleStateNormal>(Battle.GetCurrentBattle());
				Assert.Null(GameObject.Find(CutScene));
				Assert.Null(TutorialPage());
			}
		}

		const string Party = "Main/Canvas/PartyTab";

		[Fact]
		public void ThePlayerSkillsOpenAtTheirStagesAndWorkFromThePartyTab()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;

				// below its stage a skill's button shows the stage and does nothing
				Boot.Frames(2);
				Assert.Equal("Opens at stage 10", Boot.Text(Party + "/PlayerSkillInfo0"));
				Assert.Equal("Opens at stage 50", Boot.Text(Party + "/PlayerSkillInfo2"));
				Player.Program.Tap(Party + "/PlayerSkillFirst");
				Assert.Equal(PlayerSkill.State.SEALED, Battle.GetSkillState(PlayerSkill.TYPE.THUNDERBOLT));
				Assert.Equal("none", playerData.PlayerSkillLastActivatedTime[0]);

				// the skills' info opens from the party tab
				Player.Program.Tap(Party + "/PlayerSkillInfoButton");
				Boot.Frames(2);
				Assert.Equal("Thunderbolt", Boot.Text("Main/Canvas/DialogPlayerSkillInfo/PlayerSkillName0"));
				Assert.Equal("Fury", Boot.Text("Main/Canvas/DialogPlayerSkillInfo/PlayerSkillName2"));
				Player.Program.Tap("Main/Canvas/DialogPlayerSkillInfo/CloseButton");
				Boot.Frames(2);
				Assert.Null(GameObject.Find("Main/Canvas/DialogPlayerSkillInfo"));

				// at stage 50 all three are open
				server.Players.All.Single().AccrueStage = 50;
				Boot.Game(device);
				Boot.Frames(2);
				Assert.Equal("", Boot.Text(Party + "/PlayerSkillInfo2"));

				// thunderbolt: its time counts down on the button, and the battlefield's taps strike
				Player.Program.Tap(Party + "/PlayerSkillFirst");
				Boot.Frames(2);
				Assert.Equal(PlayerSkill.State.ACTIVATED, Battle.GetSkillState(PlayerSkill.TYPE.THUNDERBOLT));
				Assert.Matches("^00 : (30|2[0-9])$", Boot.Text(Party + "/PlayerSkillInfo0"));
				Player.Program.Tap("Main/Canvas/TouchScreenGameArea");
				Assert.NotNull(GameObject.Find("fx_player_tap_4"));

				// swift and fury: the party's speed and damage
				CharacterBase hero = Battle.PlayerInstances.First(h => h != null);
				var speed = hero.abilityController[AbilityEnums.ABILITY.ATKSPD];
				var atk = hero.abilityController[AbilityEnums.ABILITY.ATK];
				Player.Program.Tap(Party + "/PlayerSkillSecond");
				Player.Program.Tap(Party + "/PlayerSkillThird");
				Boot.Frames(2);
				Assert.Equal(speed * 1.5, hero.abilityController[AbilityEnums.ABILITY.ATKSPD], 6);
				Assert.Equal(atk * 2, hero.abilityController[AbilityEnums.ABILITY.ATK], 6);
				Assert.Matches("^(01 : 00|00 : 5[0-9])$", Boot.Text(Party + "/PlayerSkillInfo2"));
				Assert.DoesNotContain("none", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerSkillLastActivatedTime);
			}
		}

		[Fact]
		public void TheAngelsRewardComesFromTheServerAfterTheNoAdMessage()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var state = server.Players.All.Single();
				var gem = state.GetCurrency("gem");
				var coin = state.GetCurrency("ancient_coin");
				var equipments = state.Equipments.Count;

				// the player comes back after the angel's ten minutes: it flies across the first stage
				Boot.Start(null, device);
				PlayerPrefs.SetString("angel_appeared_time", System.DateTime.Now.AddMinutes(-11).ToString("yyyy-MM-dd HH:mm:ss"));
				PlayerPrefs.Save();
				Boot.Game(device);
				Assert.NotNull(GameObject.Find("Main/Canvas/Angel/AngelButton"));
				Player.Program.Tap("Main/Canvas/Angel/AngelButton");
				Boot.Frames(2);
				Assert.Null(GameObject.Find("Main/Canvas/Angel/AngelButton"));
				Assert.Equal("Watch an ad to receive the angel's gift.", Boot.Text("Main/Canvas/DialogAngelReward/DescriptionText"));

				// no ad is ready: the message, then the gift all the same
				Player.Program.Tap("Main/Canvas/DialogAngelReward/ConfirmButton");
				Boot.Frames(2);
				Assert.Equal("No ad is available right now. Please try again later.", Boot.Text("Main/Canvas/DialogAlert/MessageText"));
				Player.Program.Tap("Main/Canvas/DialogAlert/OkButton");
				Assert.True(Boot.Until(() => GameObject.Find("Main/Canvas/DialogReward") != null, 30));

				var playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
				var given = new[] { state.GetCurrency("gem") - gem, state.GetCurrency("ancient_coin") - coin, state.Equipments.Count - equipments };
				Assert.Contains(given, g => g > 0);
				Assert.Equal(1, given.Count(g => g > 0));
				Assert.Equal(state.GetCurrency("gem"), playerData.Gem);
				Assert.Equal(state.GetCurrency("ancient_coin"), playerData.AncientCoin);
			}
		}

		[Fact]
		public void ADisabledButtonsFadeAlertShowsFadesAndPops()
		{
			using (Boot.Server())
			{
				Boot.Game();
				// past the quest tutorial that the first fight opens (it stops the clock)
				Assert.True(Boot.Play(() => PlayerPrefsX.GetBool("OverlayTutorial_QUEST", false) && Time.timeScale == 1f, 60));
				const string alert = "Main/Canvas/DialogFadeAlert/TextMessage";
				var levelUpAll = GameObject.Find(Party + "/AllLevelUpBtn").GetComponent<UnityEngine.UI.Button>();
				// pressed while it is on, it levels the party up and says nothing
				while (levelUpAll.interactable)
				{
					Player.Program.Tap(Party + "/AllLevelUpBtn");
					Boot.Frames(1);
					Assert.Null(GameObject.Find(alert));
				}

				// pressed while it is off, it says why; the message stays a while, fades and goes
				Player.Program.Tap(Party + "/AllLevelUpBtn");
				Boot.Frames(30);
				Assert.Equal("Not enough gold.", Boot.Text(alert));
				Assert.Equal(1f, GameObject.Find(alert).GetComponent<UnityEngine.UI.Text>().color.a);
				Boot.Frames(30);
				Assert.InRange(GameObject.Find(alert).GetComponent<UnityEngine.UI.Text>().color.a, 0.01f, 0.99f);
				Boot.Frames(30);
				Assert.Null(GameObject.Find(alert));
			}
		}

		[Fact]
		public void TheScreenFadeTakesItsFadeOutTimeThenItsFadeInTime()
		{
			using (Boot.Server())
			{
				Boot.Game();
				float start = Time.realtimeSinceStartup, faded = 0, cleared = 0;
				Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataEffectFadeIO(Color.clear, Color.white, 0.5f, 0f, 2f, false,
					() => faded = Time.realtimeSinceStartup - start, () => cleared = Time.realtimeSinceStartup - start));
				Assert.True(Boot.Until(() => cleared > 0, 5));
				Assert.InRange(faded, 0.5f, 0.7f);
				Assert.InRange(cleared - faded, 2f, 2.2f);
			}
		}

		/// <summary>The least damage of 20 hits of the basic attack's hit result from the hero on the enemy (the least:
		/// no critical roll), as the hero's damage dealt counts it.</summary>
		static double LeastHitDamage(CharacterBase hero, CharacterBase enemy)
		{
			var dealt = ((HeroDataBase)hero.CharaData).TotalDamageInjures;
			var least = double.MaxValue;
			for (int i = 0; i < 20; i++)
			{
				var before = dealt.Val;
				Singleton.Normal<GameDataManager>.Instance.CloneHitResult("hr_melee").ToHitResult(hero).ExecuteResult(hero, new List<CharacterBase> { enemy }, null);
				if (dealt.Val > before) least = System.Math.Min(least, dealt.Val - before);
			}
			return least;
		}

		static string SecondsAgo(int seconds)
		{
			return System.DateTime.Now.AddSeconds(-seconds).ToString("yyyy-MM-dd HH:mm:ss");
		}

		[Fact]
		public void ASkillCoolsDownFromItsActivationAndFuryDoublesAHitsDamage()
		{
			using (var server = Boot.Server())
			{
				var device = Boot.Game();
				var state = server.Players.All.Single();
				state.AccrueStage = 50;
				state.SkillCooltimes = new List<string> { SecondsAgo(100), SecondsAgo(901), "" };
				Boot.Game(device);
				Boot.Frames(2);

				// thunderbolt, used 100 s ago, cools down for 600 s from then: the button counts, a tap does nothing
				Assert.Equal(PlayerSkill.State.ON_COOL, Battle.GetSkillState(PlayerSkill.TYPE.THUNDERBOLT));
				Assert.Matches("^08 : (20|1[0-9])$", Boot.Text(Party + "/PlayerSkillInfo0"));
				Player.Program.Tap(Party + "/PlayerSkillFirst");
				Assert.Equal(state.SkillCooltimes[0], Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerSkillLastActivatedTime[0]);
				// swift, used 901 s ago, is ready again after its 900 s
				Assert.Equal(PlayerSkill.State.ON_READY, Battle.GetSkillState(PlayerSkill.TYPE.SWIFT));
				Assert.Equal("", Boot.Text(Party + "/PlayerSkillInfo1"));

				// fury doubles the damage of the party's hits
				CharacterBase hero = null, enemy = null;
				Assert.True(Boot.Until(() => !Battle.IsBattleEnd
					&& (hero = Battle.PlayerInstances.FirstOrDefault(c => c != null && !c.GetCharacterIsDead())) != null
					&& (enemy = Battle.EnemyInstances.FirstOrDefault(c => c != null && !c.GetCharacterIsDead())) != null, 60));
				// (a barrier keeps the enemy up through the hits)
				enemy.AddBarrier(new BuffBarrier(new HitDataBarrier { HitResultId = "shield", DurationTime = 60 }, enemy, enemy, "test", 1e9));
				var plain = LeastHitDamage(hero, enemy);
				Player.Program.Tap(Party + "/PlayerSkillThird");
				Boot.Frames(1);
				Assert.Equal(PlayerSkill.State.ACTIVATED, Battle.GetSkillState(PlayerSkill.TYPE.FURY));
				Assert.Equal(plain * 2, LeastHitDamage(hero, enemy), 6);
			}
		}
	}
}
