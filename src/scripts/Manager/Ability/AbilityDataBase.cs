/*
 * Declares shared ability types: FAC masks that group factor pairs into buff, equipment, talent
 * and artifact categories, flag enums for class and race, plain enums for area, gender and
 * calculation type, and each instance's own description and profile.
 */
using System;
using System.Security.Cryptography;

using UnityEngine;

using Unit = AbilityEnums.UNIT;

public class AbilityDataBase
{
    /// <summary>
    /// Each mask ORs the sum and product factors of one category, so a single bitwise test can tell
    /// whether a FAC belongs to that category.
    /// </summary>
    public const AbilityEnums.FAC BUFF_COMB =
        AbilityEnums.FAC.BUFF_S 
        | AbilityEnums.FAC.NERF_S 
        | AbilityEnums.FAC.BUFF_P 
        | AbilityEnums.FAC.NERF_P;

    public const AbilityEnums.FAC EQU_COMB =
        AbilityEnums.FAC.EQU_S
        | AbilityEnums.FAC.EQU_P;

    public const AbilityEnums.FAC TAL_COMB =
        AbilityEnums.FAC.TBUF_S 
        | AbilityEnums.FAC.TNER_S 
        | AbilityEnums.FAC.TBUF_P 
        | AbilityEnums.FAC.TNER_P;

    public const AbilityEnums.FAC ART_COMB =
        AbilityEnums.FAC.ART_S 
        | AbilityEnums.FAC.ART_P;

    /// <summary>
    /// Each class is a single bit so classes can be combined; ALL is -1, which sets every bit.
    /// </summary>
    [Flags]
    public enum CLASS
    {
        NONE = 0,
        WARRIOR         = 1 << 0,
        KNIGHT          = 1 << 1,
        SWORDMAN        = 1 << 2,
        LANCER          = 1 << 3,
        ARCHER          = 1 << 4,
        MAGE            = 1 << 5,
        PRIEST          = 1 << 6,
        SHAMAN          = 1 << 7,
        SLIME           = 1 << 8,
        YETI            = 1 << 9,
        GRIM_REAPER = 1 << 10, // 사신,
        COLOSSUS    = 1 << 11, // 콜로서스,
        DARK_LORD = 1 << 12, // 다크로드,
        ALL  = -1
    }
    /// <summary>
    /// Playable races use bits 0 to 3 and monster races start at bit 10. MONSTER is the union of
    /// all monster bits, and EVERY (-1) sets every bit.
    /// </summary>
    [Flags]
    public enum RACE
    {
        NONE = 0,

        HUMAN = 1 << 0,
        ELF = 1 << 1,
        ORC = 1 << 2,
        FURRY = 1 << 3,

        GOBLIN = 1 << 10,
        DARKELF = 1 << 11,
        ZOMBIE = 1 << 12,
        DARKMOON = 1 << 13,
        MERCENARY = 1 << 14,
        SKELETON = 1 << 15,
        SLIME = 1 << 16,
        YETI = 1 << 17,
        GRIM_REAPER = 1 << 18, // 사신,
        COLOSSUS = 1 << 19, // 콜로서스,
        DARK_LORD = 1 << 20, // 다크로드,

        MONSTER 
        = GOBLIN 
        | DARKELF 
        | ZOMBIE 
        | DARKMOON 
        | MERCENARY 
        | SKELETON
        | SLIME
        | YETI
        | GRIM_REAPER
        | COLOSSUS
        | DARK_LORD,
        EVERY = -1,
    }
    /// <summary>
    /// Plain sequential enums, not flags; NONE is 0 in each.
    /// </summary>
    public enum AREA
    {
        NONE    ,
        BASTIA  ,
        HELLAS  ,
        GRUNDAL ,
        ZIN     ,
        NORMAL  ,
        CHAMPION,
        DUNGEON 
    }
    public enum GENDER
    {
        NONE   ,
        MALE   ,
        FEMALE ,
        ENEMY
    }
    public enum CALCULATION_TYPE
    {
        NONE    ,
        PRODUCT ,
        SUM     ,
    }

    /// <summary>
    /// Both are created with the instance, so they are never null right after construction.
    /// </summary>
    public CharacterDescription Desc = new CharacterDescription();

    public CharacterProfile Profile = new CharacterProfile();
}
