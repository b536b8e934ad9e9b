/*
 * Shows a league's rewards one tier page at a time, with buttons that step to a higher or lower
 * tier. Build fills the fixed texts and icon once per opening and sets the starting page to the
 * league's own tier. Setting CurrentShowingTierPage redraws the reward rows and the page label and
 * loads that tier's promotion and demotion rates into the tier board. Each tier's rates are
 * requested from the server the first time it is shown and cached for later pages.
 */
using Boomlagoon.JSON;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class DialogControllerShowLeagueReward : DialogController
{

    public Text TitleText;
    public Text LeagueNameText;
    public Text RankText;
    public Text MainRewardText;
    public Text HonorCoinRewardText;
    public Image LeagueIconImage;

    [SerializeField]
    private GameObject PageControlPanel;
    [SerializeField]
    private UIComponentTierBoard _tierBoard;

    public DialogDataShowLeagueReward Data { get; private set; }
    public LeagueRewardListItem[] RewardLists;
    public Button ShowUpperTierButton;
    public Button ShowLowerTierButton;

    public Text currentTierIndexText;

    /// <summary>
    /// Makes Build set up the dialog only on the first call per opening; OnClose clears it.
    /// </summary>
    private bool _isOn = false;


    private TIER _currentShowingIterPage;
    public TIER CurrentShowingTierPage
    {
        get
        {
            return _currentShowingIterPage;
        }
        // Values at or below None, or above Platinum, are ignored and leave the page unchanged. A
        // step past either end therefore does nothing.
        set
        {
            if (value > TIER.Platinum)
                return;
            if (value <= TIER.None)
                return;

            _currentShowingIterPage = value;
            SetCurrentShowingTierBoardByField(_currentShowingIterPage);
        }
    }



    protected override void Awake()
    {
        base.Awake();

        _isOn = false;
        RankText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_league_rank", string.Empty);
        MainRewardText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("reward_gem", string.Empty);
        HonorCoinRewardText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("reward_honorcoin", string.Empty);
    }

    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.ShowLeagueReward)
            return;

        if (_isOn == false)
        {
            Data = data as DialogDataShowLeagueReward;

            _isOn = true;
            TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_rank_reward", string.Empty);
            LeagueNameText.text = Data.LeagueData.LeagueNameKey.ToLocalized();
            LeagueIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("icon_league/" + Data.LeagueData.LeagueIconResourceKey);
            PageControlPanel.SetActive(true);


            CurrentShowingTierPage = Data.LeagueData.LeagueTier;
        }
    }

    public void OnClickClose()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ShowLeagueReward);
    }

    public override void OnClose()
    {
        base.OnClose();

        _isOn = false;
    }


    public void OnShowUpperRankingReward()
    {
        UISoundController.Play(UISoundType.Button);
        // ++ reads the current tier, adds one and writes it back through the setter, so going past
        // Platinum is dropped there.
        CurrentShowingTierPage++;
    }

    public void OnShowUnderRankingReward()
    {
        UISoundController.Play(UISoundType.Button);
        CurrentShowingTierPage--;
    }


    void RedrawRewardList(TIER tier)
    {
        for (int i = 0; i < RewardLists.Length; ++i)
        {
            RewardLists[i].Reset();
        }

        // RewardLists needs at least as many rows as LeagueRewards has entries. Rows beyond that
        // count stay in their reset state.
        for (int i = 0; i < Data.LeagueRewards.Count; ++i)
        {
            RewardLists[i].Initialize(Data.LeagueRewards[i], tier);
        }
    }


    /// <summary>
    /// Caches the rates per tier: x is the promotion rate and y is the demotion rate. Only
    /// successful replies are stored.
    /// </summary>
    Dictionary<TIER, Vector2> _promoRateDictionary = new Dictionary<TIER, Vector2>(); // (promo, demo)
    void SetCurrentShowingTierBoardByField(TIER tier)
    {
        RedrawRewardList(tier);
        // Shows the tier's integer value over the number of TIER names minus one.
        currentTierIndexText.text = string.Format("{0} / {1}", (int)tier, Enum.GetNames(typeof(TIER)).Length - 1);
        // promotion rate

        if (_promoRateDictionary.ContainsKey(tier) == false)
        {

            // The reply may arrive after the player has moved to another page. Each callback
            // therefore draws the board only if its tier is still the one shown.
            APIHelper.GetDailyLeagueReward(Data.LeagueData.Id, tier, (JSONObject json) =>
            {
                var promo_demo = new Vector2((float)json["promotion_rate"].Number, (float)json["demotion_rate"].Number);
                _promoRateDictionary[tier] = promo_demo;
                if (tier == _currentShowingIterPage)
                    _tierBoard.SetBoardWithRate(tier, promo_demo);
            }, (JSONObject jsonFail) =>
            {
                // On failure the board is drawn without rates. Nothing is cached, so showing this
                // tier again sends a new request.
                if (tier == _currentShowingIterPage)
                    _tierBoard.SetBoard(tier);
            });
        }
        else
        {
            // A cached tier draws at once, with no request.
            _tierBoard.SetBoardWithRate(tier, _promoRateDictionary[tier]);
        }
    }
}

public class DialogDataShowLeagueReward : DialogData
{
    /// <summary>
    /// One entry per reward row. RedrawRewardList sets up each row with its entry and the tier
    /// being shown.
    /// </summary>
    public List<CSVData.LeagueRewardData> LeagueRewards { get; private set; }
    public League LeagueData { get; private set; }
    public DialogDataShowLeagueReward(List<CSVData.LeagueRewardData> rewardData, League leagueData)
        : base(DialogType.ShowLeagueReward)
    {
        LeagueRewards = rewardData;
        LeagueData = leagueData;
    }
}
