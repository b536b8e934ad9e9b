/*
 * Checks three rules. A barrier on the hero soaks up true damage before its hit points do. A
 * constant table parsed from text reads quoted lists and picks rows by a second key. The game's
 * tables read their decimals the same under a culture that writes them with a comma.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Rules the battle and the data rest on.</summary>
	public class RuleTests
	{
		[Fact]
		public void ABarrierTakesTheDamageUntilItBreaks()
		{
			using (Boot.Server())
			{
				Boot.Start("loading");
				CharacterBase hero = null;
				Assert.True(Boot.Until(() => (hero = Object.FindObjectsOfType<CharacterBase>().FirstOrDefault(c => c.CharacterType == CharacterBase.CHARACTER_TYPE.HERO)) != null, 120));
				var hp = hero.abilityController.CurrentHp;
				hero.AddBarrier(new BuffBarrier(new HitDataBarrier { HitResultId = "shield", DurationTime = 10 }, hero, hero, "test", 50));

				// The barrier of 50 takes all of this 30. The next 30 spends its last 20, so 10
				// reach the hit points, and the -5 then gives 5 back, to hp - 5.
				hero.ApplyTrueDamageImpliedly(30);
				Assert.Equal(hp, hero.abilityController.CurrentHp);
				hero.ApplyTrueDamageImpliedly(30);
				Assert.Equal(hp - 10, hero.abilityController.CurrentHp, 6);
				hero.ApplyTrueDamageImpliedly(-5);
				Assert.Equal(hp - 5, hero.abilityController.CurrentHp, 6);
				hero.AddBarrier(new BuffBarrier(new HitDataBarrier { HitResultId = "wall", DurationTime = 10 }, hero, hero, "test", 50));
				hero.AddBarrier(new BuffBarrier(new HitDataBarrier { HitResultId = "wall", DurationTime = 10 }, hero, hero, "test", 100));
				// 80 is more than the first wall's 50, so the hit points hold only because the
				// second wall's 100 counts.
				hero.ApplyTrueDamageImpliedly(80);
				Assert.Equal(hp - 5, hero.abilityController.CurrentHp, 6);
			}
		}

		[Fact]
		public void TablesReadQuotedListsAndConstantsByTheirSecondKey()
		{
			var data = new CSVData();
			// The quoted "1,2,3" stays one field and reads back as an int array, and the two speed
			// rows differ only by their second key.
			data.Parsing("constant", "Key,AdditionalKey,Value\nfor the authors\nslots,,\"1,2,3\"\nspeed,walk,1.5\nspeed,run,3\n");
			Assert.Equal(new[] { 1, 2, 3 }, data.GetConstantValue<int[]>("slots"));
			Assert.Equal(3f, data.GetConstantValue<float>("speed", "run"));
			Assert.Equal(0, data.GetConstantValue<int>("missing"));
		}

		[Fact]
		public void TablesReadTheirDecimalsOnADeviceThatWritesThemWithAComma()
		{
			var culture = CultureInfo.CurrentCulture;
			// de-DE writes 1.5 as 1,5. The finally puts the old culture back for the tests that
			// follow.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				using (Boot.Server())
				{
					Boot.Game();
					var knight = Singleton.Normal<CharacterManager>.Instance.GetTableData("knight_g1");
					Assert.Equal(0.5f, knight.AiRange);
					Assert.Equal(1.1f, knight.HeroEnchantIncreaseRate);
					Assert.Equal(new Vector2(4, 2.5f), Singleton.Normal<GameDataManager>.Instance.GetMonstersData(1001)[0].SpawnPosition);
					Assert.Equal(1.5f, Singleton.Normal<GameDataManager>.Instance.GetHitResult("hr_stun").DurationTime);
				}
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
