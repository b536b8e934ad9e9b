/*
 * Collects the game's fixed values in one static class with no logic, grouped by region: relative
 * server paths, names under which values are saved in Unity's PlayerPrefs, text and resource keys,
 * and tuning numbers for battle, dungeon, league, adventure and economy. Other code reads these
 * members directly. Const members are copied into each use when that code compiles. The static
 * readonly arrays are single shared objects whose elements any caller can overwrite. StepMoveSpeed
 * is the one field that is neither const nor readonly, so it is shared, changeable state.
 */
using UnityEngine;

/// <summary>
/// The game's fixed values: server paths, PlayerPrefs keys, text keys, resource keys
/// and the tuning numbers of battle and economy that no data table holds.
/// </summary>
public static class ConstantValue
{
	#region Server paths (appended to Config.Host, which ends in "v1/")
	/// <summary>
	/// Each value is only the tail after Config.Host's "v1/", with no leading slash, so signing up
	/// goes to a URL ending in v1/signup. Paths of one resource share its prefix (adventures/,
	/// infinity-dungeon/, artifacts/show-window/), so renaming a resource means changing every
	/// member that starts with it.
	/// </summary>
	public const string URLSignUp = "signup";
	public const string URLSignIn = "signin";
	public const string URLPartyMemberChange = "party-member-change";
	public const string URLHeroList = "heroes";
	public const string URLEquimentList = "equipments";
	public const string URLEquipmentSell = "equipments/sell";
	public const string URLArtifactShowWindowList = "artifacts/show-window";
	public const string URLArtifactShowWindowRefersh = "artifacts/show-window/refresh";
	public const string URLArtifactShowWindowRefershByGem = "artifacts/show-window/refresh-by-gem";
	public const string URLArtifactBuy = "artifacts/buy";
	public const string URLArtifactSell = "artifacts/sell";
	public const string URLAdventureList = "adventures";
	public const string URLAdventureListRefresh = "adventures/refresh";
	public const string URLAdventureImmediateRefresh = "adventures/immediate-refresh";
	public const string URLAdventureStart = "adventures/start";
	public const string URLAdventureImmediateFinish = "adventures/immediate-finish";
	public const string URLAdventureGetReward = "adventures/get_reward";
	public const string URLAdventureIncreaseMaxSlot = "adventures/increase-max-slot";
	public const string URLInfinityDungeonEnter = "infinity-dungeon/enter";
	public const string URLInfinityDungeonExit = "infinity-dungeon/exit";
	public const string URLInfinityDungeonBuyTicket = "infinity-dungeon/buy-ticket";
	public const string URLInfinityDungeonIncreaseMaxTicket = "infinity-dungeon/increase-max-ticket";
	public const string URLInfinityDungeonIncreaseTicket = "infinity-dungeon/increase-ticket";
	public const string URLSecretShopList = "secret-shop";
	public const string URLSecretShopBuy = "secret-shop/buy";
	public const string URLLeagueList = "leagues";
	public const string URLGMarketBuy = "gmarket/buy";
	public const string URLGMarketListUpdate = "gmarket/list-update";
	public const string URLQuestAutoUpgrade = "quest/auto-upgrade";
	public const string URLRevival = "revival";
	// GET with ?item_id= (gem and ad items); the store receipt check POSTs a body to the same path
	public const string URLCashShopBuy = "cash-shop/buy";
	// prefix: "cash" or "honor" is appended
	public const string URLShopListItem = "shop/items/";
	public const string URLMailboxList = "mailbox";
	public const string URLLotteryRun = "lottery/run";
	#endregion

	#region PlayerPrefs keys
	/// <summary>
	/// These values are the names data is saved under on the device. Changing a value makes the
	/// game read a new, empty entry and leaves whatever was saved under the old name unread.
	/// </summary>
	public const string NormalBattleCurrentSelectedWorld = "NormalBattleCurrentSelectedWorld";
	public const string NormalBattleCurrentArea = "NormalBattleCurrentArea";
	public const string NormalBattleCurrentStage = "NormalBattleCurrentStage";
	public const string NormalBattleCurrentStep = "NormalBattleCurrentStep";
	public const string PlayerAccrueStageCount = "PlayerAccrueStageCount";
	public const string PlayerAchievementHighestStage = "PlayerAchievementHighestStage";
	public const string LatestRewardedStage = "LatestRewardedStage";
	public const string PlayerDataGold = "PlayerDataGold";
	/// <summary>
	/// Name and value differ here: the saved entry has no PlayerPrefsKey prefix, and
	/// PlayerSkillStartTimeKey below saves under PlayerSkillStartTime. It is the value that must
	/// stay unchanged, not the constant's name.
	/// </summary>
	public const string PlayerPrefsKeyNormalBattlePartyMemberIDList = "NormalBattlePartyMemberIDList";
	public const string PlayerPrefsKeyNormalBattlePartyMemberLevelList = "NormalBattlePartyMemberLevelList";
	public const string PlayerPrefsKeyDungeonBattlePartyMemberIDList = "DungeonBattlePartyMemberIDList";
	public const string LeagueBattlePlayerPartyMemberIDList = "LeagueBattlePlayerPartyMemberIDList";
	public const string PlayerSkillStartTimeKey = "PlayerSkillStartTime";
	public const string LeagueBattleStartTimeKey = "LeagueBattleStartTime";
	public const string CurrentDungeonStage = "CurrentDungeonStage";
	public const string DungeonEnterCount = "DungeonEnterCount";
	public const string LatestDungeonExitTimeKey = "LatestDungeonExitTime";
	public const string AlreadyAchievementQuest = "AlreadyAchievementQuest";
	public const string LastAdventureListRefreshTime = "LastAdventureListRefreshTime";
	public const string LastAttendCloseTime = "LastAttendCloseTime";
	public const string DailyNoticeTime = "DailyNoticeTime";
	public const string LastMailID = "LastMailID";
	public const string NecklaceOfMemoriesDisable = "NecklaceOfMemoriesDisable";
	public const string TwitterShareFirstTime = "TwitterShareFirstTime";
	public const string GameServiceIDKey = "GameServiceID";
	public const string currentSettedLanguageKey = "currentSettedLanguage";
	public const string ApplicationLowPowerMode = "ApplicationLowPowerMode";
	public const string BGMSoundMute = "BGMSoundMute";
	public const string EffectSoundMute = "EffectSoundMute";
	public const string DungeonTicketRecoverPushIDKey = "DungeonTicketRecoverPushID";
	public const string LeagueTicketRecoverPushIDKey = "LeagueTicketRecoverPushID";
	public const string AdventureFinishPushIDKey = "AdventureFinishPushID";
	public const string EarningGogldPushIDKey = "EarningGogldPushID";
	public const string ComeBackPushIDKey = "ComeBackPushID";
	#endregion

	#region Cash shop (ad item groups: also the PlayerPrefs keys of their cooldowns)
	/// <summary>
	/// These names are also the saved keys of the ad cooldowns, so renaming a group here also
	/// abandons each device's saved cooldown for that group.
	/// </summary>
	public const string CashShopAdGemGroupName = "ad_gem";
	public const string CashShopADGoldGroupName = "ad_gold";
	public const string CashShopAdBuffGroupName = "buff_movespeed";
	public const string CashShopGemToGoldGroupName = "gem_to_gold";
	// seconds between two rewarded ads of one group
	public const int CashShopAdCoolTime = 600;
	public const int SpecialPackageShopItemId = 1000;
	public const string AdColonyAndroidAppVersion = "version:1.0,store:google";
	#endregion

	#region Text keys
	/// <summary>
	/// Each value is the text key that is looked up, and it may differ from the constant's name.
	/// rebirthEnchantedButton looks up rebirth_enchant_button, and rebirthPartyDescription looks up
	/// rebirth_party_desc.
	/// </summary>
	public const string confirmText = "confirm";
	public const string completeText = "complete";
	public const string Cancel = "cancel";
	public const string additionalOptionTitle = "additional_option_title";
	public const string CashShopTabPremiumShop = "cash_shop_tab_premium_shop";
	public const string CashShopTabGem = "cash_shop_tab_gem";
	public const string CashShopTabItem = "cash_shop_tab_item";
	public const string CashShopTabRoulette = "cash_shop_tab_roulette";
	public const string CashShopTabSpecial = "cash_shop_tab_special";
	public const string ArtifactMake = "artifact_make";
	public const string ArtifactMakeHead = "artifact_make_head";
	public const string ArtifactMakeHeadInfo = "artifact_make_head_info";
	public const string ArtifactMakeTitle = "artifact_make_title";
	public const string ArtifactRefresh = "artifact_refresh";
	public const string ArtifactListEmpty = "artifact_list_empty";
	public const string CurrentlyAncientCoin = "currently_ancient_coin";
	public const string Evolve = "evolve";
	public const string EvolveTitle = "evolve_title";
	public const string EvolveExplanation = "evolve_explanation";
	public const string EvolveTooLowEnchantLevelAlert = "evolve_too_low_enchant_level_alert";
	public const string AdditionalSkill = "additional_skill";
	// {0}: slot number, {1}: party size
	public const string requiredSpawnHero = "required_spawn_hero";
	public const string spawningHero = "spawning_hero";
	// {0}: stage that unseals the player skill
	public const string PlayerSkillOpenRequiredStageText = "player_skill_open_required_stage";
	public const string DungeonStepText = "dungeon_step";
	public const string rebirthUpperText = "rebirth_upper";
	public const string rebirthRunestoneRewardTitle = "rebirth_runestone_reward_title";
	public const string rebirthEnchantedButton = "rebirth_enchant_button";
	public const string rebirthPartyChangeText = "rebirth_party_change";
	public const string rebirthPartyDescription = "rebirth_party_desc";
	public const string ListRefreshText = "list_refresh";
	public const string ListRefreshBtnText = "list_refresh_btn";
	public const string AddSlotBtnText = "add_slot_btn";
	public const string AdventureRefreshBtnFreeText = "adventure_refresh_btn_free";
	// {0}: suitable enchant level
	public const string AdventureSuitableEnchantLevel = "adventure_suitable_enchant_level";
	public const string AdventureAddMaxSlotConfirmGem = "adventure_add_max_slot_confirm_gem";
	public const string AdventureListRefreshConfirmGem = "adventure_list_refresh_confirm_gem";
	public const string AdventureAllDispatchedWarning = "adventure_all_dispatched_warning";
	#endregion

	#region UI
	/// <summary>
	/// Unity Color channels run from 0 to 1, so in 0–255 terms this is about (255, 237, 191), fully
	/// opaque.
	/// </summary>
	public static readonly Color OverlayDescText = new Color(1f, 0.93f, 0.75f, 1f);
	/// <summary>
	/// Nine stats in listing order. The array is one shared object, so assigning to an element
	/// changes the order for every reader.
	/// </summary>
	public static readonly AbilityEnums.ABILITY[] AbilityDisplayOrder =
	{
		AbilityEnums.ABILITY.HP,
		AbilityEnums.ABILITY.ATK,
		AbilityEnums.ABILITY.ATKSPD,
		AbilityEnums.ABILITY.MOVSPD,
		AbilityEnums.ABILITY.P_DEF,
		AbilityEnums.ABILITY.M_DEF,
		AbilityEnums.ABILITY.CRITCHANCE,
		AbilityEnums.ABILITY.CRITDMG,
		AbilityEnums.ABILITY.EVADE
	};
	public const int CouponInputCharacterCountMaximum = 16;
	#endregion

	#region Resource keys
	public const string RewardGemIconResourcePath = "ui/icon_gem";
	public const string RewardGoldIconResourcePath = "ui/icon_gold";
	public const string RewardRuneStoneIconResourcePath = "ui/icon_rune_stone";
	public const string RewardAncientCoinIconResourcePath = "ui/icon_ancient_coin";
	public const string RewardHonorCoinIconResourcePath = "ui/icon_honor_coin";
	public const string RewardDungeonTicketIconResourcePath = "ui/icon_dungeon_ticket";
	public const string RewardLeagueTicketIconResourcePath = "ui/icon_league_ticket";
	/// <summary>
	/// There is one icon for each race that HirableHeroData.GetGroupSoulStoneType maps to a group
	/// soul stone: human, elf, orc and furry. A hero of any other race, or with no profile, gets
	/// plain SOUL_STONE, which has no group icon here.
	/// </summary>
	public const string RewardGroupSoulStonHumanIconResourcePath = "ui/icon_group_soul_stone_human";
	public const string RewardGroupSoulStoneElfIconResourcePath = "ui/icon_group_soul_stone_elf";
	public const string RewardGroupSoulStoneOrcIconResourcePath = "ui/icon_group_soul_stone_orc";
	public const string RewardGroupSoulStoneFurryIconResourcePath = "ui/icon_group_soul_stone_furry";
	public const string heroEvolveFXKey = "fx_hero_evolve";
	public const string heroPromoteFXKey = "fx_hero_promote";
	// Spine slot that carries the equipped weapon sprite
	public const string WeaponSlotName = "weapon";
	// CharacterBase.AnchorPos name
	public const string CharacterAnchorDamageCount = "dmgcount";
	public const string LeagueBattleBGLayerResourceKey = "bg_layer_arena";
	public static readonly string[] LeagueBattleMidLayerResourceKey = { "object_1_arena", "object_2_arena", "object_3_arena" };
	public const string LeagueBattleFocLayerResourceKey = "focus_layer_arena";
	#endregion

	#region Battle: party and positions
	/// <summary>
	/// The five NormalBattlePlayerPartyStartPos and five LeagueBattleEnemyPartyStartPos values give
	/// one position per slot of this size.
	/// </summary>
	public const int NormalBattleMaxNumOfPartyMember = 5;
	public const int DungeonBattleMaxNumOfPartyMember = 5;
	// front hero first, each next one half a unit behind (as BattleManager lines them up after a step)
	public static readonly Vector3 NormalBattlePlayerPartyStartPos_First = new Vector3(0f, 2.5f, 2.5f);
	/// <summary>
	/// z equals y in all five. x falls by 0.5 per slot, from 0 at the front to -2.0 at the fifth. y
	/// alternates (2.5, 2.0, 3.0, 2.25, 2.75), so no two heroes share a y.
	/// </summary>
	public static readonly Vector3 NormalBattlePlayerPartyStartPos_Second = new Vector3(-0.5f, 2.0f, 2.0f);
	public static readonly Vector3 NormalBattlePlayerPartyStartPos_Third = new Vector3(-1.0f, 3.0f, 3.0f);
	public static readonly Vector3 NormalBattlePlayerPartyStartPos_Forth = new Vector3(-1.5f, 2.25f, 2.25f);
	public static readonly Vector3 NormalBattlePlayerPartyStartPos_Fifth = new Vector3(-2.0f, 2.75f, 2.75f);
	// offsets from the front hero's line-up position; z is derived from y by the spawner
	public static readonly Vector3 LeagueBattleEnemyPartyStartPos_First = new Vector3(4.0f, 2.5f, 0f);
	/// <summary>
	/// Slot by slot the enemies reuse the party's y values, with x running from 4.0 to 6.0 in steps
	/// of 0.5. The front pair stands 4 units apart (0 and 4.0), and the fifth pair 8 units apart
	/// (-2.0 and 6.0).
	/// </summary>
	public static readonly Vector3 LeagueBattleEnemyPartyStartPos_Second = new Vector3(4.5f, 2.0f, 0f);
	public static readonly Vector3 LeagueBattleEnemyPartyStartPos_Third = new Vector3(5.0f, 3.0f, 0f);
	public static readonly Vector3 LeagueBattleEnemyPartyStartPos_Forth = new Vector3(5.5f, 2.25f, 0f);
	public static readonly Vector3 LeagueBattleEnemyPartyStartPos_Fifth = new Vector3(6.0f, 2.75f, 0f);
	public const float EnemyZOffset = 0.1f;
	public const float Stepdistance = 4f;
	public const float cameraDifference = 2f;
	#endregion

	#region Battle: movement and physics
	public const float BaseStepMoveSpeed = 4f;
	// raised by BattleManager from the party's move speed after each cleared step
	public static float StepMoveSpeed = BaseStepMoveSpeed;
	public static readonly Vector2 GravirtyForce = new Vector2(0f, -9.8f);
	public const float KnockBackSpeedDeceleration = 10f;
	// Spine animations run at 30 key frames a second
	public const float SecondPerAnimationKeyframe = 1f / 30f;
	#endregion

	#region Battle: damage font
	/// <summary>
	/// The maximum is four of these units: 4 × 0.3 = 1.2.
	/// </summary>
	public const float NormalDamageFontDiffUnitY = 0.3f;
	public const float NormalDamageFontDiffMaxY = 1.2f;
	public const float NormalDamageFontDiffX = 0.3f;
	public const float NormalDamageFontDiffYResetDelay = 0.5f;
	public const string BattleEvasionText = "MISS";
	#endregion

	#region Battle: normal stages
	// a stage is cleared after this many steps; the last one holds the boss
	public const int StageChangingRequireStep = 5;
	// rows of the stage's monster groups
	public const int MinionsIndex = 0;
	public const int CommanderMonstersIndex = 1;
	public const int BossMonsterIndex = 2;
	/// <summary>
	/// Each unit divides the next (5, 10, 50, 100), so a multiple of 100 is also a multiple of 50,
	/// 10 and 5. Which boss such a stage gets depends on the order in which code tests these units.
	/// </summary>
	public const int NormalBattleChampionAppearUnitStage = 5;
	public const int NormalBattleAreaBossAppearUnitStage = 10;
	public const int NormalBattleZoneBossAppearUnitStage = 50;
	public const int NormalBattleWorldBossAppearUnitStage = 100;
	// power of the step's boss relative to minions
	public const double NormalBattleCommanderGrowth = 2.0;
	/// <summary>
	/// The multipliers rise with the boss's rank, from 2.0 for a commander to 10.0 for a world
	/// boss, five times the commander's.
	/// </summary>
	public const double NormalBattleChampionGrowth = 3.0;
	public const double NormalBattleAreaBossGrowth = 4.0;
	public const double NormalBattleZoneBossGrowth = 6.0;
	public const double NormalBattleWorldBossGrowth = 10.0;
	// monster growth per stage: from stage NormalBattleInflectionPointStages[i] on, the growth is ...MonsterAbilityGrowth[i]
	public static readonly int[] NormalBattleInflectionPointStages = { 0, 100, 300, 600 };
	public static readonly double[] NormalBattleInflectionPointMonsterAbilityGrowth = { 1.12, 1.10, 1.08, 1.06 };
	// extra step in monster power every NormalBattleHuddleUnit stages
	public const double NormalBattleHuddleGrowth = 2.0;
	public const int NormalBattleHuddleUnit = 100;
	// percent of a second's gold income dropped by a kill
	public const int NormalBattleMinionGoldRatio = 100;
	public const int NormalBattleRequiredStageCountPlayerSkillFirstOpen = 10;
	public const int NormalBattleRequiredStageCountPlayerSkillSecondOpen = 25;
	public const int NormalBattleRequiredStageCountPlayerSkillThirdOpen = 50;
	// seconds
	public const int AngelAppearCoolTime = 600;
	public const float TreasureBoxShowDelay = 1f;
	public const float StageRewardShowingTime = 3f;
	#endregion

	#region Battle: heroes
	public const double levelUpFactor = 1.07;
	public const double CharacterEnchantIncreaseFactor = 1.1;
	#endregion

	#region Battle: player skills (hit results added by HitResultParser)
	/// <summary>
	/// The second skill has two buff ids and two effect keys (attack speed and move speed). The
	/// third skill likewise has two of each (attack and critical).
	/// </summary>
	public const int PlayerskillSecondBuffId = 900001;
	public const int PlayerskillSecondBuffId_2 = 900002;
	public const int PlayerskillThirdBuffId = 900011;
	public const int PlayerskillThirdBuffId_2 = 900012;
	public const string PlayerSkillSecondFirstBuffEffectKey = "fx_buff_atkspd";
	public const string PlayerSkillSecondSecondBuffEffectKey = "fx_buff_movspd";
	public const string PlayerSkillThirdFirstBuffEffectKey = "fx_buff_atk";
	public const string PlayerSkillThirdSecondBuffEffectKey = "fx_buff_critical";
	// percent
	public const int PlayerSkillSecondBuffedValue = 50;
	public const int PlayerSkillThirdBuffAtkValue = 100;
	public const int PlayerSkillThirdBuffCriticalProbabilityValue = 50;
	public const string UncontrolledByCC = "uncontrolled_by_cc";
	#endregion

	#region Dungeon
	public const double DungeonBattleMonsterAbilityGrowthBase = 1.0;
	public const double DungeonBattleMonsterAbilityGrowth = 1.15;
	// rune stone reward multiplier every ten floors
	public const double dungeonRunstoneRewardFactor = 2.0;
	public const float dungeonQuitTimeSeconds = 30f;
	public const float DungeonRewardShowingTime = 3f;
	public const int RequiredGemToEnterDungeon = 50;
	// seconds per recovered ticket
	public const float DungeonTicketRecoverInterval = 1800f;
	#endregion

	#region League
	// seconds
	public const float LeagueBattleRunningTime = 60f;
	public const int LeagueBattleBuyTicketCost = 50;
	// seconds per recovered ticket
	public const float LeagueTicketRecoverInterval = 1800f;
	#endregion

	#region Adventure
	public const int AdventureMaxSlotCount = 5;
	public const int adventureImmediateFinishCost = 30;
	// success probability scale (percent): enchant levels below the suitable one lower it point by point
	public const float MaxAdventureSuccessLevel = 100f;
	// percent lost per missing hero
	public const float AdventureHeroShortage = 10f;
	#endregion

	#region Heroes and items
	public const int HeroHireBaseCost = 10;
	// soul stones to promote a hero, indexed by grade - 1
	public static readonly int[] requiredSoulstoneForHeroPromotion = { 10, 20, 50, 100, 200, 400 };
	public const int EvolveAtLeastLevel = 20;
	public const COST_TYPE ChangeTalentCostType = COST_TYPE.GEM;
	public const int ChangeTalentCostValue = 100;
	public const int IncreaseUsableInventorySlotCost = 50;
	public const int ArtifactSlotMaxLimit = 20;
	public const int ArtifactRefreshCost = 50;
	/// <summary>
	/// Defined as ArtifactRefreshCost, so both names hold the same 50, and changing one changes the
	/// other.
	/// </summary>
	public const int artifactShowWindowRefreshCost = ArtifactRefreshCost;
	#endregion

	#region Rebirth and quests
	public const int RebirthRequiredMinimumStage = 30;
	/// <summary>
	/// The reward starts from 10 rune stones. Over 50 stages the per-stage growth alone reaches
	/// 1.02^50 ≈ 2.69, and the RunestoneAdditive doubling comes on top of that.
	/// </summary>
	public const double baseRunestoneRewardForRebirth = 10.0;
	// rune stone reward doubles every 50 stages ...
	public const double RunestoneAdditive = 2.0;
	// ... on top of this growth per stage
	public const double runeStoneIncreasementFactor = 1.02;
	/// <summary>
	/// 1.07^10 ≈ 1.97, so ten upgrades nearly double a quest's upgrade cost.
	/// Calculator.HeroLevelUpPrice grows the same way but takes its factor from the constants
	/// table, not from here.
	/// </summary>
	public const double questUpgradeCostIncreaseFactor = 1.07;
	#endregion

	#region Rewards and pushes
	public const float MailRewardShowingTime = 3f;
	public const int TwitterPostingReward = 50;
	public const int RecommendedRewardAmount = 100;
	// seconds until the local push fires
	public const int ComeBackPushWaitingTime = 86400;
	/// <summary>
	/// 28800 seconds is 8 hours; the come-back push above waits 86400 seconds, a full day.
	/// </summary>
	public const int EarningGoldPushWaitingTime = 28800;
	public const int FirstSignupPresentPushWaitingTime = 3600;
	#endregion
}
