/*
 * Data for the hero detail dialog; the constructor resolves the owned hero from its table id. The
 * controller writes the tab state and the initialized flag.
 */
using UnityEngine;

public class DialogDataHeroDetail : DialogData
{
    public HirableHeroData HeroData { get; private set; }
    public DISPLAY_FROM DisplayCalledSource { get; private set; }

    public enum DISPLAY_FROM
    {
        NONE,
        PARTYTAB,
        HEROTAB
    }

    public enum DISPLAY_STATE
    {
        /// <summary>
        /// NONE is -1, so the other values 0 to 3 equal the tab and toggle indexes.
        /// </summary>
        NONE = -1,
        STATISTICS,
        SKILL,
        EQUIPMENTS,
        TALENT
    }

    //avoid double initalize
    public bool initalized = false;
    public DISPLAY_STATE state;

    public DialogDataHeroDetail(int heroTableId
        , DISPLAY_FROM displaySource, DISPLAY_STATE mode) : base(DialogType.HeroDetail)
    {
        state = mode;
        DisplayCalledSource = displaySource;
        HeroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByTableID(heroTableId);
    }
}
