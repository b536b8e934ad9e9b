/*
 * Computes a character's combat stats by layering table, level, enchant, equipment, artifact,
 * buff, talent and enemy-scaling values into an AbilityStageHero, which then builds a final stat
 * set for the chosen preset. Instantiated must run first. It stores the preset that every Apply
 * method switches on, fills each layer and builds the first stat set; Initalize then sets HP to
 * that set's maximum. Later Apply calls and OnBuffUpdated only replace a layer and raise
 * _isOutdated. The stat set is rebuilt lazily on the next read through the indexer or the
 * accessors, and each rebuild adjusts current HP, floors some stats and fires the HP and cooldown
 * events.
 */
using System;
using System.Text;
using UnityEngine;

using EnumerableExtension;

using static AbilityEnums;
using static StringExtensionMethods;
using static ExtensionMethods;

public class AbilityController : MonoBehaviour
{
    [SerializeField]
    bool _invincibleForDebug = false;
    /// <summary>
    /// Serialized so it shows in the Inspector; the setter does no checks, and LazyUpdateAbility is
    /// what keeps it at or below the latest max HP.
    /// </summary>
    [SerializeField]
    double _currentHp;
    public double CurrentHp
    {
        get
        {
            return _currentHp;
        }
        set
        {
            _currentHp = value;
        }
    }

    double currentBarrier = 0f;

    /// <summary>
    /// Both events are invoked in LazyUpdateAbility with no null check, so each needs a subscriber
    /// before a rebuild that fires it, or the call throws a NullReferenceException.
    /// </summary>
    public event Action<float> NotifyHpPctUpdated;
    public event Action<double> NotifyCooltimeUpdated;

    /// <summary>
    /// Layer store: each Apply method overwrites one or two of its slots, and CreateAbility
    /// combines them into a stat set.
    /// </summary>
    AbilityStageHero Data;
    AbilityEnums.PRESET _originAbilitySet;
    public CharacterProfile Profile => Data.Profile;

    /// <summary>
    /// Raised whenever a layer changes and cleared only by LazyUpdateAbility after it rebuilds
    /// _statBuffer.
    /// </summary>
    bool _isOutdated = false;
    AbilityStyleOneBased _statBuffer;
    /// <summary>
    /// Previous stat set, kept only so a rebuild can compare old and new max HP and cooldown.
    /// </summary>
    AbilityStyleBase _oldStatBuffer; 

    const int debugPad = 9;

    /// <summary>
    /// Order matters here: _originAbilitySet is assigned before the Apply calls because each of
    /// them switches on it, and Profile is cloned before ApplyArtifactHeroBuff reads Data.Profile.
    /// The four buff layers start as default-constructed style objects until OnBuffUpdated supplies
    /// values from a BuffController.
    /// </summary>
    public void Instantiated(CharacterTableData tempData, PRESET sets, int heroId, CharacterDataBase chara)
    {
        var charaName = tempData.Description.CharacterNameKey;

        Data = new AbilityStageHero();
        _originAbilitySet = sets;
        {
            Data.Desc = tempData.Description.Clone();
            Data.Profile = tempData.Profile.Clone();
        }

        ApplyAbilityInTable(chara);
        ApplyLevelValue(tempData.tableId);
        ApplyEnchantValue(chara);
        ApplyArtifactHeroBuff();
        ApplyEquipmentsValues(chara, EquipmentData.TYPE.WEAPONRY);
        ApplyEquipmentsValues(chara, EquipmentData.TYPE.ACCESSORY);
        ApplyBuff(new AbilityStyleOneBased(), new AbilityStyleZeroBased());
        ApplyDebuff(new AbilityStyleOneBased(), new AbilityStyleZeroBased());
        ApplyTalentBuff(new AbilityStyleOneBased(), new AbilityStyleZeroBased());
        ApplyTalentDebuff(new AbilityStyleOneBased(), new AbilityStyleZeroBased());
        ApplyEnemyMagnifier();
        // Left true after the first build, so the first indexed read rebuilds again and runs the
        // HP and cooldown checks against this first set.
        _isOutdated = true;

        _statBuffer = Data.CreateAbility(sets);
    }

    /// <summary>
    /// Forces a rebuild on the next read without changing any layer.
    /// </summary>
    public void IsOutdated()
    {
        _isOutdated = true;
    }

    /// <summary>
    /// Reads _statBuffer directly instead of going through this[], so it triggers no rebuild; it
    /// fails with a null reference if Instantiated has not run.
    /// </summary>
    public void Initalize()
    {
        this.CurrentHp = _statBuffer[ABILITY.HP];
    }

    /// <summary>
    /// Any read may first rebuild the stats; the ABILITY value is used directly as the index into
    /// vals.
    /// </summary>
    public double this[ABILITY ability]
    {
        get
        {
            LazyUpdateAbility();
            return _statBuffer.vals[(int)ability];
        }
    }

    /// <summary>
    /// Returns the buffer object itself, while CopyAbilityData returns a Clone for callers that
    /// need a snapshot.
    /// </summary>
    public AbilityStyleOneBased GetAbilityData()
    {
        LazyUpdateAbility();
        return this._statBuffer;
    }

    public AbilityStyleBase CopyAbilityData()
    {
        LazyUpdateAbility();

        return this._statBuffer.Clone();
    }

    /// <summary>
    /// Does nothing unless a layer changed. Otherwise it rebuilds the stat set from Data, carries
    /// the HP percentage over when max HP grew, reports a cooldown change, clamps HP and floors
    /// four stats, and then publishes the HP ratio.
    /// </summary>
    void LazyUpdateAbility()
    {
        if (_isOutdated)
        {
            _oldStatBuffer = _statBuffer;

            _statBuffer = Data.CreateAbility(_originAbilitySet);

            // Cleared before the steps below so that GetHpRatio, which reads through this[], does
            // not re-enter the rebuild.
            _isOutdated = false;

            
            if(_oldStatBuffer != null)
            {
                // Example: old max 1000, current 500, new max 1200. nextHpRatio is 1.2, which is
                // above 1, so HP becomes 1200 × 0.5 = 600 and keeps its percentage. If the new max
                // is 800, HP stays at 500 here and is only clamped below if it exceeds the new
                // max.
                var preHpRatio = CurrentHp / _oldStatBuffer[ABILITY.HP];
                var nextHpRatio = _statBuffer[ABILITY.HP] / _oldStatBuffer[ABILITY.HP];

                if (nextHpRatio > 1)
                {
                    CurrentHp = _statBuffer[ABILITY.HP] * preHpRatio;
                }

                // The event fires only when coolTimeChange differs from 1 by at least 0.001; a
                // cooldown going from 10 to 9.995 (ratio 0.9995) stays silent.
                var coolTimeChange = _statBuffer[ABILITY.COOLDOWN] / _oldStatBuffer[ABILITY.COOLDOWN];

                if (MathExt.AbsDiff(coolTimeChange, 1) >= 0.001)
                {
                    NotifyCooltimeUpdated(_statBuffer[ABILITY.COOLDOWN]);
                }
            }
            

            // Runs on every rebuild, so a shrinking max HP always pulls current HP down to the new
            // max.
            if (CurrentHp > _statBuffer.vals[(int)ABILITY.HP])
            {
                CurrentHp = _statBuffer.vals[(int)ABILITY.HP];
            }
            // Floors are written into the new buffer itself: ATKRNG and CRITCHANCE cannot fall
            // below 0.2, and ATKSPD and MOVSPD cannot go negative.
            if (_statBuffer.vals[(int)ABILITY.ATKRNG] < 0.2)
            {
                _statBuffer.vals[(int)ABILITY.ATKRNG] = 0.2;
            }
            if (_statBuffer.vals[(int)ABILITY.CRITCHANCE] < 0.2)
            {
                _statBuffer.vals[(int)ABILITY.CRITCHANCE] = 0.2;
            }
            if (_statBuffer.vals[(int)ABILITY.ATKSPD] < 0)
            {
                _statBuffer.vals[(int)ABILITY.ATKSPD] = 0;
            }
            if (_statBuffer.vals[(int)ABILITY.MOVSPD] < 0)
            {
                _statBuffer.vals[(int)ABILITY.MOVSPD] = 0;
            }
            NotifyHpPctUpdated.Invoke(GetHpRatio());
        }
    }

    /// <summary>
    /// Goes through this[], so it can trigger a rebuild; a max HP of 0 yields infinity or NaN in
    /// double arithmetic before the float cast.
    /// </summary>
    public float GetHpRatio()
    {
        var ratio = CurrentHp / this[ABILITY.HP];
        return (float)ratio;
    }

    /// <summary>
    /// Replaces all four buff layers at once, each with the sum and product styles the controller
    /// reports for the matching hit types. Nothing is recomputed here; every Apply call only raises
    /// _isOutdated.
    /// </summary>
    public void OnBuffUpdated(BuffController controller)
    {
        ApplyBuff(
            controller.GetBuffSumStyle(HitDataBase.TYPE.BUFF_SUM),
            controller.GetBuffProductStyle(HitDataBase.TYPE.BUFF_PRODUCT)
        );

        ApplyDebuff(
            controller.GetBuffSumStyle(HitDataBase.TYPE.DEBUFF_SUM),
            controller.GetBuffProductStyle(HitDataBase.TYPE.DEBUFF_PRODUCT)
        );

        ApplyTalentBuff(
            controller.GetBuffSumStyle(HitDataBase.TYPE.T_BUFF_SUM),
            controller.GetBuffProductStyle(HitDataBase.TYPE.T_BUFF_PRODUCT)
        );

        ApplyTalentDebuff(
            controller.GetBuffSumStyle(HitDataBase.TYPE.T_DEBUFF_SUM),
            controller.GetBuffProductStyle(HitDataBase.TYPE.T_DEBUFF_PRODUCT)
        );
    }

    /// <summary>
    /// League presets scale the table HP and ATK by (evolved ? HeroEvolutionDivision[0] : 1) /
    /// HeroGradeDivision[grade]. For example, an evolved hero with division 2 and grade division 4
    /// gets 2 / 4 = 0.5. These presets require chara to be a LeagueHeroData; otherwise the as cast
    /// yields null and the next line throws.
    /// </summary>
    public void ApplyAbilityInTable(CharacterDataBase chara)
    {
        var tableData = chara.TableData;
        var data = (AbilityStyleOneBased)tableData.TableAbilityValue.Clone();
        switch (_originAbilitySet)
        {
            case PRESET.LEAGUE_PARTY:
            case PRESET.LEAGUE_ENEMY:
                var leagueHero = chara as LeagueHeroData;
                var league = leagueHero.League;
                var leagueTable = league.Table;
                double multiplier = 0;
                multiplier = leagueHero.TableData.Evolve ? leagueTable.HeroEvolutionDivision[0] : 1;
                multiplier /= leagueTable.HeroGradeDivision[leagueHero.TableData.Grade];
                Data.TableAbilityValue = data.MulHpAtk(multiplier);
                break;
            default:
                Data.TableAbilityValue = data;
                break;
        }
        _isOutdated = true;
    }

    /// <summary>
    /// Only HERO_IN_STAGE sets a level multiplier, taken from the player's hired-hero level. If the
    /// hero is not hired, the error is logged and LevelProduct keeps its previous value. Other
    /// presets leave everything unchanged.
    /// </summary>
    public void ApplyLevelValue(int tableId)
    {
        switch (_originAbilitySet)
        {
            case PRESET.HERO_IN_STAGE:
                var heroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByTableID(tableId);
                if (heroData.IsHired)
                {
                    Data.LevelProduct = AbilityStageHero.GetLevelMultiValue(heroData.CurrentLevel);
                }
                else
                {
                    Debug.LogError("cannot level up hero");
                }
                // PRESET.OUTDATED acts as a shared tail in these switches, so every handled preset
                // ends by raising _isOutdated.
                goto case PRESET.OUTDATED;
            case PRESET.OUTDATED:
                _isOutdated = true;
                break;
        }
    }

    /// <summary>
    /// Hero presets use the hero's own enchant level. League presets scale it first: level 10 with
    /// HeroEnchantMultiplier 0.5 gives ToIntSafe(5.0) = 5.
    /// </summary>
    public void ApplyEnchantValue(CharacterDataBase charaData)
    {
        switch (_originAbilitySet)
        {
            case PRESET.HERO_IN_STAGE:
            case PRESET.HERO_IN_DUNGEON:
                var hero = charaData as HirableHeroData;
                Data.EnchantProduct = AbilityStageHero.GetEnchantMultiplyValue(hero.EnchantLevel);
                goto case PRESET.OUTDATED;
            case PRESET.LEAGUE_ENEMY:
            case PRESET.LEAGUE_PARTY:
                var leagueHero = charaData as LeagueHeroData;
                var leagueTable = leagueHero.League.Table;
                int enchantLevel = MathExt.ToIntSafe(leagueHero.EnchantLevel * leagueTable.HeroEnchantMultiplier);
                Data.EnchantProduct = AbilityStageHero.GetEnchantMultiplyValue(enchantLevel);
                goto case PRESET.OUTDATED;
            case PRESET.OUTDATED:
                _isOutdated = true;
                break;
        }
    }

    /// <summary>
    /// Called once per equipment type. Main equipment stats go to the sum slot and option stats to
    /// the product slot. League presets scale both by EquipEnchantMultiplier on HP and ATK only.
    /// </summary>
    public void ApplyEquipmentsValues(CharacterDataBase charaData, EquipmentData.TYPE type)
    {
        switch (_originAbilitySet)
        {
            case PRESET.HERO_IN_STAGE:
            case PRESET.HERO_IN_DUNGEON:
                var hero = charaData as HirableHeroData;
                SubApplyEquipmentValueByType(type,
                    hero.GetEquipmentMainAbility(type),
                    hero.GetEquipmentOptionAbility(type)
                    ); ;
                goto case PRESET.OUTDATED;
            case PRESET.LEAGUE_ENEMY:
            case PRESET.LEAGUE_PARTY:
                var leagueHero = charaData as LeagueHeroData;
                var leagueTable = leagueHero.League.Table;
                SubApplyEquipmentValueByType(type,
                    leagueHero.GetEquipmentMainAbility(type).MulHpAtk(leagueTable.EquipEnchantMultiplier),
                    leagueHero.GetEquipmentOptionAbility(type).MulHpAtk(leagueTable.EquipEnchantMultiplier)
                    );
                goto case PRESET.OUTDATED;
            case PRESET.OUTDATED:
                _isOutdated = true;
                break;
        }
    }

    /// <summary>
    /// Only hero presets receive artifact sum and product layers, computed from Data.Profile; enemy
    /// and league presets leave those slots unchanged.
    /// </summary>
    public void ApplyArtifactHeroBuff()
    {
        switch (_originAbilitySet)
        {
            case PRESET.HERO_IN_STAGE:
            case PRESET.HERO_IN_DUNGEON:
                Data.ArtifactSum = AbilityStageHero.GetHeroArtifactAbilitySum(Data.Profile);
                Data.ArtifactProduct = AbilityStageHero.GetHeroArtifactAbilityProduct(Data.Profile);
                goto case PRESET.OUTDATED;
            case PRESET.OUTDATED:
                _isOutdated = true;
                break;
        }
    }

    /// <summary>
    /// Any type other than WEAPONRY or ACCESSORY leaves Data unchanged.
    /// </summary>
    void SubApplyEquipmentValueByType(EquipmentData.TYPE type, AbilityStyleOneBased mainVal, AbilityStyleZeroBased optVal)
    {
        switch (type)
        {
            case EquipmentData.TYPE.WEAPONRY:
                Data.WeaponrySum = mainVal;
                Data.WeaponryProduct = optVal;
                break;
            case EquipmentData.TYPE.ACCESSORY:
                Data.AccessorySum = mainVal;
                Data.AccessoryProduct = optVal;
                break;
        }
    }

    /// <summary>
    /// Each buff setter pairs a OneBased style for the sum slot with a ZeroBased style for the
    /// product slot, matching what BuffController returns.
    /// </summary>
    void ApplyBuff(AbilityStyleOneBased plusValue, AbilityStyleZeroBased multiplyValue)
    {
        Data.BuffSum = plusValue;
        Data.BuffProduct = multiplyValue;
        _isOutdated = true;

    }

    void ApplyDebuff(AbilityStyleOneBased plusValue, AbilityStyleZeroBased multiplyValue)
    {
        Data.DebuffSum = plusValue;
        Data.DebuffProduct = multiplyValue;
        _isOutdated = true;

    }
    void ApplyTalentBuff(AbilityStyleOneBased plusValue, AbilityStyleZeroBased multiplyValue)
    {
        Data.TalentBuffSum = plusValue;
        Data.TalentBuffProduct = multiplyValue;
        _isOutdated = true;
    }
    void ApplyTalentDebuff(AbilityStyleOneBased plusValue, AbilityStyleZeroBased multiplyValue)
    {
        Data.TalentDebuffSum = plusValue;
        Data.TalentDebuffProduct = multiplyValue;
        _isOutdated = true;
    }

    /// <summary>
    /// Resets the nerf product to a fresh ZeroBased style, then for enemy presets sets its ATK and
    /// HP entries from owned artifact option values divided by 100, reading them as percentages.
    /// For other presets the slot is reset but _isOutdated is not raised.
    /// </summary>
    void ApplyEnemyArtifactNerf()
    {
        Data.EnemyArtifactNerfProduct = new AbilityStyleZeroBased();
        var artifacts = Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap;
        switch (_originAbilitySet)
        {
            case PRESET.ENEMY_STAGE_NORAML:
                Data.EnemyArtifactNerfProduct.SetStat(ABILITY.ATK, (artifacts[eArtifactOptionType.stage_minion_hp] / 100f));
                Data.EnemyArtifactNerfProduct.SetStat(ABILITY.HP, (artifacts[eArtifactOptionType.stage_minion_atk] / 100f));
                goto case PRESET.OUTDATED;
            case PRESET.ENEMY_STAGE_BOSS:
                Data.EnemyArtifactNerfProduct.SetStat(ABILITY.ATK, (artifacts[eArtifactOptionType.stage_boss_hp] / 100f));
                Data.EnemyArtifactNerfProduct.SetStat(ABILITY.HP, (artifacts[eArtifactOptionType.stage_boss_atk] / 100f));
                goto case PRESET.OUTDATED;
            case PRESET.ENEMY_DUNGEON_NORAML:
                Data.EnemyArtifactNerfProduct.SetStat(ABILITY.ATK, (artifacts[eArtifactOptionType.dungeon_minion_atk] / 100f));
                Data.EnemyArtifactNerfProduct.SetStat(ABILITY.HP, (artifacts[eArtifactOptionType.dungeon_minion_hp] / 100f));
                goto case PRESET.OUTDATED;
            case PRESET.ENEMY_DUNGEON_BOSS:
                Data.EnemyArtifactNerfProduct.SetStat(ABILITY.ATK, (artifacts[eArtifactOptionType.dungeon_boss_atk] / 100f));
                Data.EnemyArtifactNerfProduct.SetStat(ABILITY.HP, (artifacts[eArtifactOptionType.dungeon_boss_atk] / 100f));
                goto case PRESET.OUTDATED;
            case PRESET.OUTDATED:
                _isOutdated = true;
                break;
        }
    }

    /// <summary>
    /// Stage enemies are scaled by stage progress and step, dungeon enemies by dungeon stage; hero
    /// and league presets get no enemy scaler.
    /// </summary>
    void ApplyEnemyMagnifier()
    {
        switch (_originAbilitySet)
        {
            case PRESET.ENEMY_STAGE_NORAML:
                Data.EnemyScaler = GetStageEnemyScaler();
                goto case PRESET.OUTDATED;
            case PRESET.ENEMY_STAGE_BOSS:
                Data.EnemyScaler = GetStageEnemyScaler();
                goto case PRESET.OUTDATED;
            case PRESET.ENEMY_DUNGEON_NORAML:
                Data.EnemyScaler = GetDungeonEnemyScaler();
                goto case PRESET.OUTDATED;
            case PRESET.ENEMY_DUNGEON_BOSS:
                Data.EnemyScaler = GetDungeonEnemyScaler();
                goto case PRESET.OUTDATED;
            case PRESET.OUTDATED:
                _isOutdated = true;
                break;
        }
    }

    /// <summary>
    /// ATK and HP become growthBase × growth^stage. For example, base 1, growth 1.1 and stage 3
    /// give 1.331; the other entries keep the value the constructor gives them.
    /// </summary>
    AbilityStyleOneBased GetDungeonEnemyScaler()
    {
        var magnifier = new AbilityStyleOneBased(1d);
        var plusUnit = ConstantValue.DungeonBattleMonsterAbilityGrowthBase * Math.Pow(
            ConstantValue.DungeonBattleMonsterAbilityGrowth,
            Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentStage()
            );

        magnifier[ABILITY.ATK] = plusUnit;
        magnifier[ABILITY.HP] = plusUnit;
        return magnifier;
    }

    /// <summary>
    /// ATK and HP are scaled by the product of a progressive base curve over the stage, a huddle
    /// factor and a boss factor. The boss factor is 1 except on steps that are multiples of
    /// StageChangingRequireStep.
    /// </summary>
    AbilityStyleOneBased GetStageEnemyScaler()
    {
        var stage = Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentStage();
        var step = Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentStep();

        // base
        double baseScaler
            = MathExt.ProgressiveExponentProduct(
                        stage,
                        ConstantValue.NormalBattleInflectionPointStages,
                        ConstantValue.NormalBattleInflectionPointMonsterAbilityGrowth
                );

        // huddle
        double huddle
            = Math.Pow(ConstantValue.NormalBattleHuddleGrowth, stage / ConstantValue.NormalBattleHuddleUnit);

        // boss
        double stageAdder = 1;

        if(Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentStep() 
            % ConstantValue.StageChangingRequireStep == 0)
        {
            // The checks run from largest boss tier to smallest and the first divisible unit wins,
            // so a stage divisible by both the world-boss and zone-boss units gets world-boss
            // growth. Stages matching no unit fall back to commander growth.
            if (stage % ConstantValue.NormalBattleWorldBossAppearUnitStage == 0)
            {
                stageAdder = ConstantValue.NormalBattleWorldBossGrowth;
            }
            else if (stage % ConstantValue.NormalBattleZoneBossAppearUnitStage == 0)
            {
                stageAdder = ConstantValue.NormalBattleZoneBossGrowth;
            }
            else if (stage % ConstantValue.NormalBattleAreaBossAppearUnitStage == 0)
            {
                stageAdder = ConstantValue.NormalBattleAreaBossGrowth;
            }
            else if (stage % ConstantValue.NormalBattleChampionAppearUnitStage == 0)
            {
                stageAdder = ConstantValue.NormalBattleChampionGrowth;
            }
            else
            {
                stageAdder = ConstantValue.NormalBattleCommanderGrowth;
            }
        }

        var magnifier = new AbilityStyleOneBased(1d);
        var plusUnit = baseScaler * huddle * stageAdder ;
        magnifier[ABILITY.ATK] = plusUnit;
        magnifier[ABILITY.HP] = plusUnit;

        return magnifier;
    }

    /// <returns>변수 갯수<returns>
    public int GetAttributeSize()
    {
        // Counts the factors LoopAbility visits, meaning the FAC values before LAST for which Data
        // has a debug layer.
        int cnt = 0;

        LoopAbility((FAC fac, int i) =>
        {
            cnt++;
        });

        return cnt;
    }

    /// <summary>
    /// Builds a debug table: a header row of factor names, then one row per stat showing the
    /// computed total followed by each factor's contribution, every cell padded to 9 characters.
    /// </summary>
    public string GetDebugText()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("\n항목 : ".PadRight(9) + GetDebugStatAttributeName());
        sb.Append("\n체력 : ".PadRight(9) + GetDebugStatDetail(ABILITY.HP));
        sb.Append("\n공격 : ".PadRight(9) + GetDebugStatDetail(ABILITY.ATK));
        sb.Append("\n공속 : ".PadRight(9) + GetDebugStatDetail(ABILITY.ATKSPD));
        sb.Append("\n이속 : ".PadRight(9) + GetDebugStatDetail(ABILITY.MOVSPD));
        sb.Append("\n물방 : ".PadRight(9) + GetDebugStatDetail(ABILITY.P_DEF));
        sb.Append("\n마방 : ".PadRight(9) + GetDebugStatDetail(ABILITY.M_DEF));
        sb.Append("\n스뎀 : ".PadRight(9) + GetDebugStatDetail(ABILITY.SKILL_DMG));
        sb.Append("\n쿨탐 : ".PadRight(9) + GetDebugStatDetail(ABILITY.COOLDOWN));
        sb.Append("\n크찬 : ".PadRight(9) + GetDebugStatDetail(ABILITY.CRITCHANCE));
        sb.Append("\n크곱 : ".PadRight(9) + GetDebugStatDetail(ABILITY.CRITDMG));
        sb.Append("\n회피 : ".PadRight(9) + GetDebugStatDetail(ABILITY.EVADE));
        sb.Append("\n거리 : ".PadRight(9) + GetDebugStatDetail(ABILITY.ATKRNG));

        return sb.ToString();
    }

    /// <summary>
    /// Parses every FAC name back to its value, stops at LAST and skips factors with no layer. The
    /// index passed to Act is the enumeration position, so skipped factors still advance it.
    /// </summary>
    void LoopAbility(Action<FAC, int> Act)
    {
        var facs = Array.ConvertAll(Enum.GetNames(typeof(FAC)), EnumUtility.Parse<FAC>);

        for (int i = 0; i < facs.Length; i++)
        {
            if (facs[i] == FAC.LAST) { break; }

            // 존재 유무만 판단함.
            var st = Data.GetDebugAbility(facs[i]);
            if (st == null) { continue; }

            Act.Invoke(facs[i], i);
        }
    }

    string GetDebugStatAttributeName()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("total".PadRight(9));
        FAC[] fs = System.Array.ConvertAll(System.Enum.GetNames(typeof(FAC)), EnumUtility.Parse<FAC>);

        LoopAbility((FAC fac, int i) =>
        {
            sb.Append(fac.ToString().PadRight(9));
        });

        return sb.ToString();
    }

    /// <summary>
    /// The total column reads _statBuffer directly, so it shows the last built set without
    /// triggering a rebuild, or "Not Intialized" before Instantiated.
    /// </summary>
    string GetDebugStatDetail(AbilityEnums.ABILITY ability)
    {
        StringBuilder sb = new StringBuilder();
        if (_statBuffer != null)
        {
            sb.Append(_statBuffer[ability].ToCustomBigNum().PadRight(9));
        }
        else
        {
            sb.Append("Not Intialized".PadRight(9));
        }

        LoopAbility((FAC fac, int i) =>
        {
            sb.Append(ToColoredDebugText(Data.GetDebugAbility(fac)[ability], 0, Color.black).PadRight(9));
        });

        return sb.ToString();
    }

    /// <summary>
    /// Values within 0.0001 of defaultVal are shown in gray so that untouched factors fade. Padding
    /// is applied before the color wrapping, so the width counts only the number text.
    /// </summary>
    string ToColoredDebugText(double value, double defaultVal, Color col)
    {
        if (Math.Abs(value - defaultVal) < 0.0001)
        {
            return value.ToCustomBigNum().PadRight(9).ToRich(new Color(0.5f, 0.5f, 0.5f, 1));
        }

        return value.ToCustomBigNum().PadRight(9).ToRich(col);
    }
}
