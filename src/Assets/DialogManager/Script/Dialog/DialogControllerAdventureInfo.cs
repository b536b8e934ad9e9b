/*
 * Shows an adventure already under way: its details, the party that was sent, the matched trait
 * bonuses, the success chance and a live countdown. DialogDataAdventureInfo looks the adventure up
 * by id and builds its bonus set with the dispatch dialog's GetTraitCombo. Build reads the
 * dispatched hero ids from player data and reuses the dispatch dialog's
 * CalculateSuccessProbability, GetPolishedProbabilityText and GetBonus, so both dialogs compute
 * their figures the same way. Update then moves the progress bar and the remaining-time text every
 * frame, and AdventureCompleteNowBtn asks the server to finish the run early.
 */
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using GameDatabase;
using GameDatabase.DataModel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog payload that resolves the player's adventure and its trait bonuses once, at construction.
/// </summary>
public class DialogDataAdventureInfo : DialogData
{
    public DialogDataAdventureInfo(int AdventureId) : 
        base(DialogType.AdventureInfo)
    {
        this.AdventureId = AdventureId;
        Data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetOwnAdventureData(AdventureId);
        // Same rule as the dispatch dialog: only traits with a positive bonus are listed.
        Bonuses = DialogDataAdventureDispatch.GetTraitCombo(Data.TableData);
    }

    public Dictionary<CSVData.AdventureData.BONUS, DialogDataAdventureDispatch.Bonus> Bonuses { get; private set; }
    
    public int AdventureId;
    public OwnAdventureData Data;
}

public class DialogControllerAdventureInfo : DialogController
{
    public Slider DurationProgress;
    public Text CurrentTimeText;
    public Text TextTitle;
    public Text DifficultyText;
    public Text DurationTimeText;
    public Text BonusText;
    public Text SuccessText;
    public Text SuccessProbabilityText;
    public Text ConfirmButtonText;

    public Image RewardImg;
    public Text RewardText;
    public Text RewardAmountText;
    public Text RewardNameText;

    [SerializeField] private Transform _selectedHeroesPanel;
    [SerializeField] private Transform _bonusPanel;
    [SerializeField] private UiCheckableSpriteTextCombo _dispatchBonusPrefab;
    [SerializeField] private HeroSlotBetter _heroSlotPrefab;

    private List<HeroSlot> _heroList;

    private int CheckedBonusNum;

    private Dictionary<CSVData.AdventureData.BONUS, DialogDataAdventureDispatch.Bonus> _bonusConditionMap;

    private float _totalDurationTime;

    private DialogDataAdventureInfo _data;

    /// <summary>
    /// Logs an error and stops for data of any other type. After that the labels are filled, the
    /// probability is computed from the sent party, and the bonus icons and hero slots are drawn.
    /// </summary>
    public override void Build(DialogData data)
    {
        if (!(data is DialogDataAdventureInfo))
        {
            Debug.LogError("Invalid dialog data!");
            return;
        }

        _data = data as DialogDataAdventureInfo;
        CSVData.AdventureData tableData = _data.Data.TableData;

        TextTitle.text = string.Format("{0} Lv.{1}", LanguageManagerExtension.ToLocalized(tableData.Name), tableData.Level);
        DifficultyText.text = string.Format("{0} : {1}", LanguageManagerExtension.ToLocalized("adventure_difficulty"), string.Format(LanguageManagerExtension.ToLocalized("str_adventure_suitableenchantlevel"), tableData.SuitableDifficulty));
        DurationTimeText.text = string.Format("{0} : {1}{2}", LanguageManagerExtension.ToLocalized("adventure_totaltime"), (int)Singleton.Normal<EventManager>.Instance.GetShortenMinutes(EventManager.SHORTEN_TYPE.ADVENTURE, _data.Data.AdventureStartTime, tableData.RunDuration),LanguageManagerExtension.ToLocalized("minute"));

        if (tableData.HasAnyBonus())
        {
            BonusText.enabled = false;
        }
        else
        {
            BonusText.enabled = true;
            BonusText.text = LanguageManagerExtension.ToLocalized("adventure_bonus");
        }

        ConfirmButtonText.text = LanguageManagerExtension.ToLocalized("confirm");

        if (_data.Bonuses.Count == 0)
        {
            BonusText.text = LanguageManagerExtension.ToLocalized("adventure_bonus_none");
        }

        SuccessText.text = string.Format("{0} : ", LanguageManagerExtension.ToLocalized("adventure_success"));

        // The heroes come from the record made when the run started, not from any current
        // selection.
        var executedHeroIDs = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetExcutedAdventureDispatchedHeroes(_data.AdventureId);
        List<HirableHeroData> heroes = executedHeroIDs.Select(item => Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(item)).ToList();

        float probability = DialogControllerAdventureDispatch.CalculateSuccessProbability(heroes, tableData);

        SuccessProbabilityText.text = DialogControllerAdventureDispatch.GetPolishedProbabilityText(probability);

        RewardText.text = LanguageManagerExtension.ToLocalized("main_reward");
        RewardNameText.text = LanguageManagerExtension.ToLocalized(tableData.RewardDescription);
        RewardAmountText.text = tableData.RewardAmount.ToString();
        RewardImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("{0}", tableData.IconRewardResource));
        
        ConfirmButtonText.text = LanguageManagerExtension.ToLocalized("confirm");

        // The bar runs from 0 to the shortened run length in seconds, and starts at the seconds
        // elapsed since the adventure began. Update keeps moving it from there.
        DurationProgress.maxValue = (int)Singleton.Normal<EventManager>.Instance.GetShortenSeconds(EventManager.SHORTEN_TYPE.ADVENTURE, ServerTime.Now, tableData.RunDuration);
        DurationProgress.minValue = 0;
        DurationProgress.value = (float) (ServerTime.Now - Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetAdventureStartTime(_data.AdventureId)).TotalSeconds;

        // Same re-marking as the dispatch dialog, applied to the heroes that were actually sent:
        // all checks are cleared, then each trait any hero matches is checked.
        foreach (var pair in _data.Bonuses)
        {
            pair.Value.isChecked = false;
        }

        for (int i = 0; i < heroes.Count; i++)
        {
            var profile = heroes[i].TableData.Profile;

            if (profile.Area == tableData.TraitArea && _data.Bonuses.ContainsKey(CSVData.AdventureData.BONUS.AREA))
            {
                _data.Bonuses[CSVData.AdventureData.BONUS.AREA].isChecked = true;
            }
            if (profile.Race == tableData.TraitGroup && _data.Bonuses.ContainsKey(CSVData.AdventureData.BONUS.RACE))
            {
                _data.Bonuses[CSVData.AdventureData.BONUS.RACE].isChecked = true;
                
            }
            if (profile.Class == tableData.TraitClass && _data.Bonuses.ContainsKey(CSVData.AdventureData.BONUS.CLASS))
            {
                _data.Bonuses[CSVData.AdventureData.BONUS.CLASS].isChecked = true;
            }
            if (profile.Gender == tableData.TraitSex && _data.Bonuses.ContainsKey(CSVData.AdventureData.BONUS.GENDER))
            {
                _data.Bonuses[CSVData.AdventureData.BONUS.GENDER].isChecked = true;
            }
        } 

        var traitKeys = _data.Bonuses.Keys.ToList();

        UiHelper.GenerateListItemByActivating<UiCheckableSpriteTextCombo>(_dispatchBonusPrefab.gameObject, _bonusPanel,
            traitKeys.Count,
            (combo, idx) =>
            {
                combo.Display(_data.Bonuses[traitKeys[idx]].sprite,
                                _data.Bonuses[traitKeys[idx]].probability,
                                _data.Bonuses[traitKeys[idx]].isChecked);  
            });

        // Activates DispatchNumber slots. Slots past the party size, or for ids that resolve to
        // null, are cleared and show as blanks. Each filled slot shows only that hero's own
        // trait-match count.
        UiHelper.GenerateListItemByActivating(_heroSlotPrefab.gameObject, _selectedHeroesPanel, _data.Data.TableData.DispatchNumber,
            (HeroSlotBetter slot, int idx) =>
            {
                if(heroes != null && idx < heroes.Count && heroes[idx] != null)
                {
                    slot.DisplayHero(heroes[idx], DialogControllerAdventureDispatch.GetBonus(heroes[idx], _data.Data.TableData, null).count, delegate
                    {
                    });
                }
                else
                {
                    slot.ClearDisplay();
                }
            });
    }  

    /// <summary>
    /// Runs once per frame. The seconds elapsed since the start feed the bar, and the remaining
    /// time is maxValue minus value, truncated to whole seconds; 3725 seconds shows "01 : 02 : 05".
    /// At zero or less, the completion text is shown instead.
    /// </summary>
    public void Update()
    {
        var now = ServerTime.Now;
        var takenTime = now - _data.Data.AdventureStartTime;
        DurationProgress.value = (float)takenTime.TotalSeconds;

        var remainingTime = new System.TimeSpan(0, 0, (int)(DurationProgress.maxValue - DurationProgress.value));

        if (remainingTime.TotalSeconds > 0)
        {
            var ts = new System.TimeSpan(0, 0, (int)remainingTime.TotalSeconds);
            CurrentTimeText.text = string.Format("{0} : {1} : {2}", ts.Hours.ToString("00"), ts.Minutes.ToString("00"), ts.Seconds.ToString("00"));
        }
        else
        {
            CurrentTimeText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.completeText);
        }
    }

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.AdventureInfo);
    }

    /// <summary>
    /// Asks the server to finish at once for the fixed cost. On success it applies the currency if
    /// the reply carries it, grants the reward from the reply, and marks the run as ended now. The
    /// failure callback does nothing.
    /// </summary>
    public void AdventureCompleteNowBtn()
    {
        APIHelper.AdventureImmediateFinish(_data.AdventureId, ConstantValue.adventureImmediateFinishCost, (json) =>
        {
            if (json.ContainsKey("currency"))
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json["currency"].Obj);
            }
           Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(json);
            _data.Data.SetEndNow();
            
        },
            (json) =>
            {

            }
        );
    }
}
