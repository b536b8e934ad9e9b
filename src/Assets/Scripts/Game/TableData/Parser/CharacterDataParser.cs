/*
 * Turns each row of the character CSV into a CharacterTableData and keeps the results until
 * LoadCharacter hands them out as an array. Parse reads 35 columns strictly by position through
 * one running index. The row's description, profile and ability objects are created before any
 * column is read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using ER;

public class CharacterDataParser : CSVParser
{
    private string _baseFileName = "character";

    /// <summary>
    /// Grows with every parsed row and is never cleared here, so rows that are parsed twice appear
    /// twice.
    /// </summary>
    private List<CharacterTableData> _characterDataList = new List<CharacterTableData>();

    public override void LoadFileData()
    {
        LoadFile(_baseFileName, true, true);
    }

    public override void Parse(string[] inputData)
    {
        // Every read post-increments idx, so the order of the statements is the column order, and
        // moving a line shifts all later columns.
        int idx = 0;

        CharacterTableData chaacterTableData = new CharacterTableData();

        chaacterTableData.Description = new CharacterDescription();
        chaacterTableData.Profile = new CharacterProfile();
        chaacterTableData.TableAbilityValue = new AbilityStyleOneBased(1.0f);

        // An empty id cell leaves tableId at its default but still consumes the column.
        if (inputData[idx] != string.Empty)
            chaacterTableData.tableId = Convert.ToInt32(inputData[idx++]);
        else
            idx++;

        chaacterTableData.ResourceKey = inputData[idx++];
        chaacterTableData.CharacterCategory = inputData[idx++];
        chaacterTableData.Description.CharacterNameKey = inputData[idx++];
        chaacterTableData.Description.DescriptionKey = inputData[idx++];
        // The idx++ in the test advances first, so idx - 1 converts that same cell. For example
        // "3" gives Grade 3, and an empty cell gives 0.
        chaacterTableData.Grade = inputData[idx++] != string.Empty ? Convert.ToInt32(inputData[idx - 1]) : 0;

        // Area and gender are upper-cased and fall back to NONE, while race and class below are
        // parsed with no fallback value.
        chaacterTableData.Profile.Area = EnumUtility.ParseSafe<AbilityDataBase.AREA>(inputData[idx++].ToUpper(), AbilityDataBase.AREA.NONE);
        chaacterTableData.Profile.Gender = EnumUtility.ParseSafe<AbilityDataBase.GENDER>(inputData[idx++].ToUpper(), AbilityDataBase.GENDER.NONE);
        chaacterTableData.Profile.Race = EnumUtility.Parse<AbilityDataBase.RACE>(inputData[idx++].ToUpper());
        chaacterTableData.Profile.Class = EnumUtility.Parse<AbilityDataBase.CLASS>(inputData[idx++].ToUpper());
        chaacterTableData.PositionOrder = inputData[idx++] != string.Empty ? Convert.ToInt32(inputData[idx - 1]) : 0;
        // Only the exact text TRUE sets the flag, so "true" or any other value reads as false.
        chaacterTableData.BasicHero = inputData[idx++] == "TRUE" ? true : false;
        chaacterTableData.Evolve = inputData[idx++] == "TRUE" ? true : false;

        chaacterTableData.CharacterIconResource = inputData[idx++] != string.Empty ? inputData[idx - 1] : string.Empty;
        chaacterTableData.EvolveCharacterMetadataID = inputData[idx++] != string.Empty ? Convert.ToInt32(inputData[idx - 1]) : 0;
        chaacterTableData._characterModelResource = inputData[idx++];
        chaacterTableData.CharacterModelskin = inputData[idx++];
        chaacterTableData.AttackType = EnumUtility.ParserNonableUpper<CharacterTableData.ATTACK_TYPE>(inputData[idx++], CharacterTableData.ATTACK_TYPE.NONE);

        // From here through EVADE the cells are converted with no empty check, so an empty cell
        // throws FormatException. The invariant culture makes "1.5" parse the same way in every
        // locale.
        chaacterTableData.CharacterSize = Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture);
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.ATKRNG, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.AiRange = Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture);
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.ATKSPD, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.MOVSPD, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.HP, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        // The column between HP and ATK is stored under ABILITY.NONE.
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.NONE, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.ATK, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.P_DEF, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.M_DEF, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.CRITCHANCE, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.CRITDMG, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));
        chaacterTableData.TableAbilityValue.SetStat(AbilityEnums.ABILITY.EVADE, Convert.ToSingle(inputData[idx++], CultureInfo.InvariantCulture));

        // Split keeps empty entries, so an empty cell gives a one-element array holding an empty
        // string, and "a,b" gives two keys.
        chaacterTableData.skillKeys = inputData[idx++].Split(',');
        chaacterTableData.evolveSkillKey = inputData[idx++];

        chaacterTableData.HeroEnchantBasicCost = inputData[idx++] != string.Empty ? Convert.ToSingle(inputData[idx - 1], CultureInfo.InvariantCulture) : 0;
        chaacterTableData.HeroEnchantIncreaseRate = inputData[idx++] != string.Empty ? Convert.ToSingle(inputData[idx - 1], CultureInfo.InvariantCulture) : 0;

        _characterDataList.Add(chaacterTableData);
    }

    /// <summary>
    /// Returns a new array copy of everything parsed so far.
    /// </summary>
    public CharacterTableData[] LoadCharacter()
    {
        return _characterDataList.ToArray();
    }
}
