/*
 * Builds the table of hit results, keyed by id, from the hit_result CSV and from rows assembled in
 * code. Each row is a string array whose column 1 names a HitDataBase.TYPE. CreateHitresult picks
 * the matching HitDataBase subclass and hands it to HitDataBase.GenerateHitData together with
 * every column, converted in order. Parse and LoadHitResultNotInFile both append to the shared
 * _hitResults list, and LoadHitResultData runs file loading and then the code-built rows before
 * copying the list into a dictionary. The code-built rows use the same 27-column layout, so they
 * pass through exactly the same conversion as file rows.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Globalization;
using ER;

public class HitResultParser : CSVParser
{
    private const int ColumIndexOfType = 1;
    public string _baseFileName = "hit_result";

    /// <summary>
    /// Shared accumulator, filled by both Parse and LoadHitResultNotInFile.
    /// </summary>
    private List<HitDataBase> _hitResults = new List<HitDataBase>();

    public override void LoadFileData()
    {
        LoadFile(_baseFileName, true, false);
    }

    /// <summary>
    /// Every key is accepted, so no row is rejected at the key check here.
    /// </summary>
    public override bool VarifyKey(string keyValue)
    {
        return true;
    }

    /// <summary>
    /// Each row given to Parse becomes one entry in _hitResults, in row order.
    /// </summary>
    public override void Parse(string[] inputData)
    {
        _hitResults.Add(CreateHitresult(inputData));
    }

    private HitDataBase CreateHitresult(string[] inputData)
    {
        HitDataBase newHitResult = null;
        // The type is parsed here only to choose the subclass, and it is parsed again from the
        // same column for GenerateHitData. The text is upper-cased first, so "stun" and "STUN"
        // select the same class.
        switch( EnumUtility.Parse<HitDataBase.TYPE>(inputData[1].ToUpper()))
        {
            case HitDataBase.TYPE.INSDMG_BASIC: newHitResult = new HitDataBasicDamamge(); break;
            case HitDataBase.TYPE.INSDMG: newHitResult = new HitDataInstantDamage(); break;
            case HitDataBase.TYPE.DOTDMG: newHitResult = new HitDataDotDamage(); break;
            case HitDataBase.TYPE.INSDRAIN: newHitResult = new HitDataInstantDrain(); break;
            case HitDataBase.TYPE.INSHEAL: newHitResult = new HitDataInstantHeal(); break;
            case HitDataBase.TYPE.DOTHEAL: newHitResult = new HitDataDotHeal(); break;
            case HitDataBase.TYPE.ENCHANT_BASIC_SEQUENTIAL: newHitResult = new HitDataEnchantBasicAttack(); break;
            // All four buff variants share one class, and the exact TYPE value still goes to
            // GenerateHitData as a separate argument.
            case HitDataBase.TYPE.BUFF_SUM:
            case HitDataBase.TYPE.BUFF_PRODUCT:
            case HitDataBase.TYPE.T_BUFF_SUM:
            case HitDataBase.TYPE.T_BUFF_PRODUCT: newHitResult = new HitDataBuffAbility(); break;
            case HitDataBase.TYPE.DEBUFF_SUM:
            case HitDataBase.TYPE.DEBUFF_PRODUCT:
            case HitDataBase.TYPE.T_DEBUFF_SUM:
            case HitDataBase.TYPE.T_DEBUFF_PRODUCT: newHitResult = new HitDataDebuffAbility(); break;
            case HitDataBase.TYPE.STUN: newHitResult = new HitDataStun(); break;
            case HitDataBase.TYPE.CHARM: newHitResult = new HitDataCharm(); break;
            case HitDataBase.TYPE.SILENCE: newHitResult = new HitDataSilence(); break;
            case HitDataBase.TYPE.KNOCKBACK: newHitResult = new HitDataKnockBack(); break;
            case HitDataBase.TYPE.BLOW: newHitResult = new HitDataBlow(); break;
            case HitDataBase.TYPE.PUSH: newHitResult = new HitDataPush(); break;
            case HitDataBase.TYPE.BARRIER: newHitResult = new HitDataBarrier(); break;
            case HitDataBase.TYPE.IMMUNE: newHitResult = new HitDataImmune(); break;
            case HitDataBase.TYPE.UNCONTROLLED: newHitResult = new HitDataUncontrolledByCC(); break;
            // Unknown types log an error and return null before any other column is read.
            default:
                Debug.LogError("정의되지 않은 hitResult 타입입니다.");
                return null;
        }

        // C# evaluates arguments left to right, so each index++ consumes the next column in order
        // and index - 1 re-reads the column just tested. Inserting or removing an argument shifts
        // every later column.
        int index = 0;
        // Columns are 0 id, 1 type, 2 a number that becomes 100 when empty, and 3 a number that
        // becomes 0. Columns 4-5 are a cast condition and its detail, with the target fixed to
        // "enemies_all". Then come 6-7 strings, 8 float, 9-12 strings, 13 double, 14 string, 15
        // int, 16 float, 17 double and 18 float. Columns 19-20 are the Vector2 x and y. Column 21
        // is a comma-separated list, and empty or null gives an empty list. Column 22 is a string,
        // and 23 is a target condition. Columns 24-25 form a second cast condition that uses
        // column 23 as its target, and 26 is a double.
        var hitResult = HitDataBase.GenerateHitData(
            newHitResult,
             inputData[index++],
             EnumUtility.Parse<HitDataBase.TYPE>(inputData[index++].ToUpper()),
             string.IsNullOrEmpty(inputData[index++]) ? 100 : System.Convert.ToSingle(inputData[index - 1], CultureInfo.InvariantCulture),
             string.IsNullOrEmpty(inputData[index++]) ? 0 : System.Convert.ToSingle(inputData[index - 1], CultureInfo.InvariantCulture),
             GetCastConditionWithUpperString("enemies_all", inputData[index++], inputData[index++]),
             inputData[index++],
             inputData[index++],
             string.IsNullOrEmpty(inputData[index++]) ? 0 : System.Convert.ToSingle(inputData[index - 1], CultureInfo.InvariantCulture),
             inputData[index++],
             inputData[index++],
             inputData[index++],
             inputData[index++],
             string.IsNullOrEmpty(inputData[index++]) ? 0 : System.Convert.ToDouble(inputData[index - 1], CultureInfo.InvariantCulture),
             inputData[index++],
             string.IsNullOrEmpty(inputData[index++]) ? 0 : System.Convert.ToInt32(inputData[index - 1]),
             string.IsNullOrEmpty(inputData[index++]) ? 0 : System.Convert.ToSingle(inputData[index - 1], CultureInfo.InvariantCulture),
             string.IsNullOrEmpty(inputData[index++]) ? 0 : System.Convert.ToDouble(inputData[index - 1], CultureInfo.InvariantCulture),
             string.IsNullOrEmpty(inputData[index++]) ? 0 : System.Convert.ToSingle(inputData[index - 1], CultureInfo.InvariantCulture),
             new Vector2(inputData[index++] == string.Empty ? 0 : System.Convert.ToSingle(inputData[index - 1], CultureInfo.InvariantCulture), inputData[index++] == string.Empty ? 0 : System.Convert.ToSingle(inputData[index - 1], CultureInfo.InvariantCulture)),
             !string.IsNullOrEmpty(inputData[index++]) ? ER.ScriptWizard.ArrayUtility.ToList(inputData[index - 1].Split(',')) : new List<string>(),
             inputData[index++],
             EnumUtility.Parse<SKILL.CONDITION_TARGET>(inputData[index++], SKILL.CONDITION_TARGET.NONE),
             GetCastConditionWithUpperString(inputData[index - 1], inputData[index++], inputData[index++]),
             string.IsNullOrEmpty(inputData[index++]) ? 0 : System.Convert.ToDouble(inputData[index - 1], CultureInfo.InvariantCulture)

             );

        return hitResult;
    }

    /// <summary>
    /// Parses the target and condition names with NONE passed as the fallback, then lets
    /// CastConditionBase.ConditionMaker build the condition object from them and the detail string.
    /// </summary>
    private CastConditionBase GetCastConditionWithUpperString(string targetCondition, string castCondition, string cast_condition_detail)
    {
        SKILL.CONDITION_TARGET targetConditionEnum = EnumUtility.Parse<SKILL.CONDITION_TARGET>(targetCondition, SKILL.CONDITION_TARGET.NONE);
        SKILL.CONDITION_TYPE castConditionEnum = EnumUtility.Parse<SKILL.CONDITION_TYPE>(castCondition, SKILL.CONDITION_TYPE.NONE);

        return CastConditionBase.ConditionMaker(targetConditionEnum, castConditionEnum, cast_condition_detail);
    }

    /// <summary>
    /// Adds hit results that no CSV row defines. Each is built as a 27-column string array in the
    /// file layout and fed through CreateHitresult, so conversion matches file rows. In these
    /// arrays column 8 is 5 (1 for the uncontrolled entry), column 10 names the stat, column 13
    /// holds the amount, and column 21 is null, which yields an empty list.
    /// </summary>
    private void LoadHitResultNotInFile()
    {

        #region 게임 속성 버프
        // Adds one BUFF_PRODUCT result per game property buff except GOLD. Its id is
        // HitResultIDPrefix followed by the dictionary key.
        foreach (var item in Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas)
        {
            string statusKey = string.Empty;
            // Types not listed here keep an empty stat key but are still added.
            switch (item.Value.Type)
            {
                case CSVData.GamePropertyBuffData.TYPE.GOLD:
                    continue;
                case CSVData.GamePropertyBuffData.TYPE.HERO_ATTACK_POWER:
                    statusKey = "ATK";
                    break;
                case CSVData.GamePropertyBuffData.TYPE.HERO_ATTACK_SPEED:
                    statusKey = "ATKSPD";
                    break;
                case CSVData.GamePropertyBuffData.TYPE.HERO_MOVE_SPEED:
                    statusKey = "MOVSPD";
                    break;
            }
            // The amount column is the multiplier turned into a percent change: a Value of 1.25
            // gives (1.25 - 1) * 100 = 25, and 1.5 gives 50.
            _hitResults.Add(CreateHitresult
                (new string[]
                    {
                        CSVData.GamePropertyBuffData.HitResultIDPrefix + item.Key.ToString(),
                        HitDataBase.TYPE.BUFF_PRODUCT.ToString(),
                        100.ToString(),
                        0.ToString(),
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        5.ToString(),
                        string.Empty,
                        statusKey,
                        string.Empty,
                        string.Empty,
                        ((item.Value.Value-1.0f) * 100.0f).ToString(),
                        string.Empty,
                        0.ToString(),
                        0.ToString(),
                        0.ToString(),
                        0.ToString(),
                        0.ToString(),
                        0.ToString(),
                        null,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        }));
        }
        #endregion
        #region 플레이어 공격 속도 증감
        // Two fixed entries for the second player skill, one buffing ATKSPD and the next MOVSPD.
        // Both use PlayerSkillSecondBuffedValue, and each has its own effect key in column 7.
        _hitResults.Add(CreateHitresult
            (new string[]
                {
                    ConstantValue.PlayerskillSecondBuffId.ToString(),
                    HitDataBase.TYPE.BUFF_PRODUCT.ToString(),
                    100.ToString(),
                    0.ToString(),
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    ConstantValue.PlayerSkillSecondFirstBuffEffectKey,
                    5.ToString(),
                    string.Empty,
                    "ATKSPD",
                    string.Empty,
                    string.Empty,
                    ConstantValue.PlayerSkillSecondBuffedValue.ToString(),
                    string.Empty,
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    null,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    }));

        _hitResults.Add(CreateHitresult
            (new string[]
                {
                    ConstantValue.PlayerskillSecondBuffId_2.ToString(),
                    HitDataBase.TYPE.BUFF_PRODUCT.ToString(),
                    100.ToString(),
                    0.ToString(),
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    ConstantValue.PlayerSkillSecondSecondBuffEffectKey,
                    5.ToString(),
                    string.Empty,
                    "MOVSPD",
                    string.Empty,
                    string.Empty,
                    ConstantValue.PlayerSkillSecondBuffedValue.ToString(),
                    string.Empty,
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    null,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    }));
        #endregion
        #region 플레이어 공격력 증감
        // The third player skill's pair buffs ATK and CRITCHANCE, each with its own constant
        // amount and effect key.
        _hitResults.Add(CreateHitresult
            (new string[]
                {
                    ConstantValue.PlayerskillThirdBuffId.ToString(),
                    HitDataBase.TYPE.BUFF_PRODUCT.ToString(),
                    100.ToString(),
                    0.ToString(),
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    ConstantValue.PlayerSkillThirdFirstBuffEffectKey,
                    5.ToString(),
                    string.Empty,
                    "ATK",
                    string.Empty,
                    string.Empty,
                    ConstantValue.PlayerSkillThirdBuffAtkValue.ToString(),
                    string.Empty,
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    null,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    }));

        _hitResults.Add(CreateHitresult
            (new string[]
                {
                    ConstantValue.PlayerskillThirdBuffId_2.ToString(),
                    HitDataBase.TYPE.BUFF_PRODUCT.ToString(),
                    100.ToString(),
                    0.ToString(),
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    ConstantValue.PlayerSkillThirdSecondBuffEffectKey,
                    5.ToString(),
                    string.Empty,
                    "CRITCHANCE",
                    string.Empty,
                    string.Empty,
                    ConstantValue.PlayerSkillThirdBuffCriticalProbabilityValue.ToString(),
                    string.Empty,
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    null,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    }));

        // An UNCONTROLLED entry whose id is ConstantValue.UncontrolledByCC. Column 9 carries
        // STATUS_EFFECTS.UNCONTROLLED, and column 8 is 1 instead of 5.
        _hitResults.Add(CreateHitresult
            (new string[]
                {
                    ConstantValue.UncontrolledByCC,
                    HitDataBase.TYPE.UNCONTROLLED.ToString(),
                    100.ToString(),
                    0.ToString(),
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    1.ToString(),
                    STATUS_EFFECTS.UNCONTROLLED.ToString(),
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    0.ToString(),
                    string.Empty,
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    null,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    }));
        #endregion
    }

    /// <summary>
    /// LoadFileData runs first, then the code-built entries are added, and the list is copied into
    /// a dictionary keyed by HitResultId. _hitResults is never cleared here, so a second call
    /// appends everything again and Dictionary.Add throws ArgumentException on the repeated ids. An
    /// id shared by a file row and a code entry throws the same way.
    /// </summary>
    internal Dictionary<string, HitDataBase> LoadHitResultData()
    {
        LoadFileData();
        LoadHitResultNotInFile();//코드 상에 들어올 수 있는 HitResult는 이곳에서 로드한다.

        Dictionary<string, HitDataBase> hitResults = new Dictionary<string, HitDataBase>();
        for (int i = 0; i < _hitResults.Count; i++)
        {
            hitResults.Add(_hitResults[i].HitResultId, _hitResults[i]);
        }
        return hitResults;
    }
}
