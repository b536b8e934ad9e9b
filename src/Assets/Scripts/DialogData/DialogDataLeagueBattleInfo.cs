/*
 * Dialog data for the live league battle dialog, holding the League whose player and enemy heroes
 * the controller lists.
 */
using UnityEngine;

public class DialogDataLeagueBattleInfo : DialogData
{
    public DialogDataLeagueBattleInfo(League league) : base(DialogType.LeagueBattle)
    {
        LeagueData = league;
    }

    #region Properties
    public League LeagueData { get; private set; }
    #endregion
}
