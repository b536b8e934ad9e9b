/*
 * Shows either a league ranking or, when IsHOF is set, a hall of fame. Build sets the league name,
 * icon and tier board. It sizes the scroll rect to RankDatas and installs a SetObject callback
 * that fills each row from RankDatas by data index and marks the player's own row. Then it calls
 * Refresh. The column headers, the title and the separate user panel depend on IsHOF. The user
 * panel is hidden in hall-of-fame mode and filled from UserData otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerLeagueRankingInfo : DialogController
{
    #region EXPOSED_FIELD
    public Text TitleText;

    public Image LeagueImage;
    public Text LeagueNameText;

    public Text RankTitleText;
    public Text NickNameTitleText;
    public Text ELOPointTitleText;
    public Text BattleRecordTitleText;

    public UIScrollRect RankingScrollRect;

    public GameObject UserInfo;
    public Text UserRankingText;
    public Text UserNickNameText;
    public Text UserELOText;
    public Text UserRecordText;
    [SerializeField] private UIComponentTierBoard _tierBoard;
    #endregion // EXPOSED_FIELD

    #region PROPERTIES
    public DialogDataShowLeagueRanking _data { get; private set; }
    #endregion //PROPERTIES

    #region BUILD
    protected override void Awake()
    {
        base.Awake();

        BattleRecordTitleText.text = "str_league_battle_record".ToLocalized();
        NickNameTitleText.text = "nickname_title".ToLocalized();
    }

    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.ShowLeagueRanking)
            return;

        _data = data as DialogDataShowLeagueRanking;

        LeagueNameText.text = _data.League.LeagueNameKey.ToLocalized();
        LeagueImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("icon_league/{0}", _data.League.LeagueIconResourceKey));

        _tierBoard.SetBoard(_data.LeagueTier);

        // Init Scrollview
        RankingScrollRect.Init(_data.RankDatas.Length);

        // The callback's third argument indexes RankDatas. It is assigned after Init sets the item
        // count and before Refresh is called.
        RankingScrollRect.SetObject = (elem, idx, dataIdx) =>
        {
            var entry = elem.GetComponent<LeagueRankingListItem>();
            // A row without a LeagueRankingListItem component is left as it is.
            if (entry == null)
                return;

            entry.UpdateByData(_data.League, _data.IsHOF, _data.LeagueTier == TIER.grandmaster, _data.RankDatas[dataIdx], _data.PromoDemoRate, _data.LeagueEntry);

            // UserRankingIndex is null in hall-of-fame mode, and it is null or -1 when the user is
            // not found in the list. In those cases no row is marked as the player.
            if (_data.UserRankingIndex.HasValue &&
                _data.UserRankingIndex.Value == dataIdx)
            {
                entry.SetListAsPlayer();
            }
        };

        RankingScrollRect.Refresh();

        if (_data.IsHOF)
        {
            ELOPointTitleText.text = "str_desc_accrue_rune_stone".ToLocalized();
            RankTitleText.text = "str_league_round_title".ToLocalized();
            TitleText.text = "str_show_HOF".ToLocalized();
            UserInfo.SetActive(false);
        }
        else
        {
            ELOPointTitleText.text = "str_elo_point".ToLocalized();
            RankTitleText.text = "str_ranking".ToLocalized();
            TitleText.text = "str_league_ranking".ToLocalized();

            UserInfo.SetActive(true);
            // A user with no games is shown as unranked. Example: 0 wins and 0 losses.
            if (_data.UserData.WinCount + _data.UserData.LoseCount < 1)
            {
                UserRankingText.text = "league_rank_unranked".ToLocalized();
            }
            else if (_data.LeagueTier == TIER.grandmaster)
            {
                // At grandmaster tier the rank is put into a localized format and gets no
                // promotion or demotion coloring.
                UserRankingText.text = string.Format("reward_limit_rank_to_one".ToLocalized(), _data.UserData.Rank.ToString());
            }
            else
            {
                // Other tiers compute a rate from PromoDemoRate and the entry count. That rate
                // then shapes both the rank text and its color.
                var demomoteRate = LeagueHelp.GetPromotionDemoRate(_data.PromoDemoRate.x, _data.PromoDemoRate.y, _data.LeagueEntry);
                var rankText = LeagueHelp.GetPolishedRankText(_data.UserData.Rank.ToString(), _data.UserData.Rank, demomoteRate);
                UserRankingText.text = LeagueHelp.GetColoredRank(rankText, _data.UserData.Rank, demomoteRate);
            }

            UserNickNameText.text = _data.UserData.NickName;
            UserELOText.text = string.Format("league_ranking_elo_info".ToLocalized(), _data.UserData.ELOPoint);
            // The format gets the total number of games first and the wins second. Example: 7 wins
            // and 3 losses pass 10 and 7.
            UserRecordText.text = string.Format("league_ranking_battle_record".ToLocalized(), _data.UserData.WinCount + _data.UserData.LoseCount, _data.UserData.WinCount);
        }
    }
    #endregion // BUILD


    public void OnClickClose()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ShowLeagueRanking);
    }

}
