/*
 * Builds the dialog that sends heroes on an adventure and computes the adventure's success chance.
 * DialogDataAdventureDispatch holds the adventure, a state-change callback, the selected hero ids
 * and one Bonus for each trait whose table bonus is positive, built by GetTraitCombo. Build fills
 * the labels, draws the bonus icons and wires the hero selector with its callbacks. Each change to
 * the selection runs UpdateAdventureDataWithHero, which re-marks the matched traits and recomputes
 * the probability through CalculateSuccessProbability and GetBonus. StartAdventure gates the start
 * on that probability, and AdventureStart posts the party to the server and, on success, records
 * the run and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using GameDatabase;
using GameDatabase.DataModel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog payload for the dispatch dialog; its trait bonuses are worked out once, in the
/// constructor.
/// </summary>
public class DialogDataAdventureDispatch : DialogData
{
    /// <summary>
    /// One trait bonus as shown on screen: an icon, a percentage text, and a check mark that says
    /// whether a selected hero matches the trait.
    /// </summary>
    public class Bonus
    {
        /// <summary>
        /// Private, so instances can only come from CreateBonus.
        /// </summary>
        private Bonus()
        {
        }

        /// <summary>
        /// The icon path is built from the lowercased enum name and the lowercased detail text, so
        /// CLASS with a detail whose ToString is "Mage" loads ui/icon_class_mage. probStr is
        /// wrapped as "+{0}%", so "2.5" becomes "+2.5%". ToString is called on typeDetail, so it
        /// cannot be null.
        /// </summary>
        public static Bonus CreateBonus(CSVData.AdventureData.BONUS type, object typeDetail, string probStr, bool isChecked = false)
        {
            return new Bonus
            {
                isChecked = isChecked,
                sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_{0}_{1}", type.ToString().ToLower(), typeDetail.ToString().ToLower())),
                typeDetail = typeDetail,
                probability = string.Format("+{0}%", probStr),
            };

        }

        public Sprite sprite;
        public CSVData.AdventureData.BONUS type;
        public object typeDetail;
        /// <summary>
        /// The controllers set this to true when at least one selected hero matches the trait, and
        /// reset it to false before each recount.
        /// </summary>
        public bool isChecked = false;
        public string probability;
        public float bonus;
    }
    
    public OwnAdventureData adventureData { get; private set; }
    /// <summary>
    /// Invoked after the server accepts a start, so the opener of the dialog can refresh its own
    /// state.
    /// </summary>
    public System.Action ChangeStateCallBack { get; private set; }

    /// <summary>
    /// Holds only the traits whose bonus is positive. Callers test ContainsKey before touching an
    /// entry.
    /// </summary>
    public Dictionary<CSVData.AdventureData.BONUS, Bonus> Bonuses { get; private set; } 
    /// <summary>
    /// Ids of the heroes currently in the party. The selector callback replaces this list, and it
    /// is cleared after a successful start.
    /// </summary>
    public List<int> SelectedHeroes = new List<int>();

    public DialogDataAdventureDispatch(OwnAdventureData data, System.Action callback) : base(DialogType.AdventureDispatch)
    {
        adventureData = data;
        ChangeStateCallBack = callback;
        Bonuses = GetTraitCombo(data.TableData);
    }

    /// <summary>
    /// Adds an entry for each of the four traits (class, race, area, gender) whose bonus is above
    /// zero, with the value printed to one decimal place, so 2.5 shows as "+2.5%". Zero or negative
    /// bonuses are left out, so an empty result means the adventure has no trait bonus. The info
    /// dialog uses this method too.
    /// </summary>
    public static Dictionary<CSVData.AdventureData.BONUS, Bonus> GetTraitCombo (CSVData.AdventureData metadata)
    {
        Dictionary<CSVData.AdventureData.BONUS, Bonus> ret = new Dictionary<CSVData.AdventureData.BONUS, Bonus>();

        if( metadata.TraitClassBonus > 0)
        {
            ret[CSVData.AdventureData.BONUS.CLASS] = Bonus.CreateBonus(CSVData.AdventureData.BONUS.CLASS, metadata.TraitClass, metadata.TraitClassBonus.ToString("f1"), false);
        }

        if (metadata.TraitGroupBonus > 0)
        {
            ret[CSVData.AdventureData.BONUS.RACE] = Bonus.CreateBonus(CSVData.AdventureData.BONUS.RACE, metadata.TraitGroup, metadata.TraitGroupBonus.ToString("f1"), false);
        }

        if (metadata.TraitAreaBonus > 0)
        {
            ret[CSVData.AdventureData.BONUS.AREA] = Bonus.CreateBonus(CSVData.AdventureData.BONUS.AREA, metadata.TraitArea, metadata.TraitAreaBonus.ToString("f1"), false);
        }

        if (metadata.TraitSexBonus > 0)
        {
            ret[CSVData.AdventureData.BONUS.GENDER] = Bonus.CreateBonus(CSVData.AdventureData.BONUS.GENDER, metadata.TraitSex, metadata.TraitSexBonus.ToString("f1"), false);
        }

        return ret;
    }
}

public class DialogControllerAdventureDispatch : DialogController
{
    public Text TextTitle;
    public Text DifficultyText;
    public Text DurationTimeText;
    public Text BonusText;
    public Text SuccessProbability;
    public Text SuccessText;
    public Text RewardText;
    public Text RewardNameText;
    public Text RewardAmountText;
    public Image RewardImg;

    /// <summary>
    /// Set by Build. Every other instance method reads it, so they only work after Build has
    /// accepted the data.
    /// </summary>
    private DialogDataAdventureDispatch _data { get; set; }

    [SerializeField] public Transform _bonusPanel;
    [SerializeField] private UiCheckableSpriteTextCombo _dispatchBonusPrefab;
    [SerializeField] private UiHeroSelector _selector;

    /// <summary>
    /// Returns without effect for data of any other type. The labels are filled first, then the
    /// bonus icons. After that the selector is wired with the party limit (DispatchNumber), the
    /// start callback, a per-slot callback showing each hero's trait matches, the sort comparison
    /// and the selection-change callback.
    /// </summary>
    public override void Build(DialogData data)
    {
        if (!(data is DialogDataAdventureDispatch))
            return;

        _data = data as DialogDataAdventureDispatch;

        var meta = _data.adventureData.TableData;

        TextTitle.text = LanguageManagerExtension.ToLocalized("adventure_dispatch_title", "[Deploy Adventure]");
        DifficultyText.text = string.Format("{0} : {1}", LanguageManagerExtension.ToLocalized("adventure_difficulty"), string.Format(LanguageManagerExtension.ToLocalized("str_adventure_suitableenchantlevel"),_data.adventureData.TableData.SuitableDifficulty));
        // Shows the run length in whole minutes after the event manager's shortening; the int cast
        // truncates any fraction.
        DurationTimeText.text = string.Format("{0} : {1}{2}", LanguageManagerExtension.ToLocalized("adventure_totaltime"), (int)Singleton.Normal<EventManager>.Instance.GetShortenMinutes(EventManager.SHORTEN_TYPE.ADVENTURE, _data.adventureData.AdventureStartTime, _data.adventureData.TableData.RunDuration),LanguageManagerExtension.ToLocalized("minute"));

        if (_data.Bonuses.Count == 0)
        {
            BonusText.text = LanguageManagerExtension.ToLocalized("adventure_bonus_none");
        }
        SuccessText.text = string.Format("{0} : ", LanguageManagerExtension.ToLocalized("adventure_success"));

        RewardText.text = LanguageManagerExtension.ToLocalized("main_reward");
        RewardNameText.text = LanguageManagerExtension.ToLocalized(meta.RewardDescription);
        RewardAmountText.text = meta.RewardAmount.ToString();
        RewardImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("{0}" , meta.IconRewardResource));

        // When the table reports any bonus, the heading label is hidden. Otherwise it is shown
        // with the bonus caption, which replaces any "none" text set above.
        if (meta.HasAnyBonus())
        {
            BonusText.enabled = false;
        }
        else
        {
            BonusText.enabled = true;
            BonusText.text = LanguageManagerExtension.ToLocalized("adventure_bonus");
        }

        SetBonus();

        _selector.Init(_data.SelectedHeroes, Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetAllExecutableAdventureHeroesID(), _data.adventureData.TableData.DispatchNumber, false, StartAdventure,
        (HeroSlotBetter heroSlot, int heroId)=>{
            var heroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroId);
            // Passing null gives GetBonus a fresh dictionary, so each slot counts only its own
            // hero's matches, whoever else is in the party.
            heroSlot.SetChecker(GetBonus(heroData, _data.adventureData.TableData, null).count);
        }
        ,CompareHeroForAdventrue, UpdateAdventureDataWithHero);

        // Runs the selection callback once on the starting selection, so the check marks and the
        // probability are correct before the user touches anything.
        UpdateAdventureDataWithHero(_data.SelectedHeroes);
        
        _selector.RedisplaySelector();
    }

    /// <summary>
    /// Result of GetBonus: the summed bonus percentage and the number of traits matched.
    /// </summary>
    public class BounsValueSet
    {
        public float value;
        public int count;
    }

    /// <summary>
    /// Callback to update the data based on the given hero list
    /// </summary>
    private void UpdateAdventureDataWithHero (List<int> heroIdList)
    {
        // Keeps the latest selection so that AdventureStart and a later rebuild see it.
        _data.SelectedHeroes = heroIdList;
        List<HirableHeroData> heroes = heroIdList.Select(item => Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(item)).ToList();

        var metadata = _data.adventureData.TableData;

        // Clears every check first, so a trait loses its mark when the hero that matched it leaves
        // the party.
        foreach (var pair in _data.Bonuses)
        {
            pair.Value.isChecked = false;
        }

        // A trait is checked if any hero matches it; several matching heroes still give a single
        // check.
        for (int i = 0; i < heroes.Count; i++)
        {
            var profile = heroes[i].TableData.Profile;

            if (profile.Area == metadata.TraitArea && _data.Bonuses.ContainsKey(CSVData.AdventureData.BONUS.AREA))
            {
                _data.Bonuses[CSVData.AdventureData.BONUS.AREA].isChecked = true;
            }
            if (profile.Race == metadata.TraitGroup && _data.Bonuses.ContainsKey(CSVData.AdventureData.BONUS.RACE))
            {
                _data.Bonuses[CSVData.AdventureData.BONUS.RACE].isChecked = true;
            }
            if (profile.Class == metadata.TraitClass && _data.Bonuses.ContainsKey(CSVData.AdventureData.BONUS.CLASS))
            {
                _data.Bonuses[CSVData.AdventureData.BONUS.CLASS].isChecked = true;
            }
            if (profile.Gender == metadata.TraitSex && _data.Bonuses.ContainsKey(CSVData.AdventureData.BONUS.GENDER))
            {
                _data.Bonuses[CSVData.AdventureData.BONUS.GENDER].isChecked = true;
            }
        }

        // Redraws the icons so they show the new check states.
        SetBonus();

        // The shown probability comes from the hero list resolved above, not from the check marks.
        SuccessProbability.text = GetPolishedProbabilityText(CalculateSuccessProbability(heroes, _data.adventureData.TableData));
    }

    /// <summary>
    /// Activates one combo item per bonus key under _bonusPanel and shows its icon, percentage and
    /// check state. The order of the items follows the dictionary's key order.
    /// </summary>
    private void SetBonus()
    {
        var   traitKeys = _data.Bonuses.Keys.ToList();

        UiHelper.GenerateListItemByActivating<UiCheckableSpriteTextCombo>(_dispatchBonusPrefab.gameObject, _bonusPanel,
            traitKeys.Count,
            (combo, idx) =>
        {
            combo.Display(_data.Bonuses[traitKeys[idx]].sprite,
                          _data.Bonuses[traitKeys[idx]].probability,
                          _data.Bonuses[traitKeys[idx]].isChecked);
        });
    }

    /// <summary>
    /// Chooses a localized template by band and inserts the value with two decimals. 100 or more
    /// shows 100, and 0 or less shows 0. From 90 up to 100 and from 50 up to 90 each band has its
    /// own template; anything lower uses the lowest one. For example, 72.456 falls in the 50 band
    /// and shows "72.46".
    /// </summary>
    public static string GetPolishedProbabilityText (float probability)
    {
        if(probability >= 100)
        {
            return string.Format(LanguageManagerExtension.ToLocalized("str_adventrue_success_upper90"), 100);
        }
        else if (probability <= 0)
        {
            return string.Format(LanguageManagerExtension.ToLocalized("str_adventrue_success_under50"), 0);
        }
        else if(probability >= 90)
        {
            return string.Format(LanguageManagerExtension.ToLocalized("str_adventrue_success_upper90"), probability.ToString("f2"));
        }
        else if(probability >= 50)
        {
            return string.Format(LanguageManagerExtension.ToLocalized("str_adventrue_success_upper50"), probability.ToString("f2"));
        }
        return string.Format(LanguageManagerExtension.ToLocalized("str_adventrue_success_under50"), probability.ToString("f2"));
    }

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        // Plays the button sound, then removes this dialog type from the dialog manager.
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.AdventureDispatch);
    }

    /// <summary>
    /// Called by the selector with the chosen party, and recomputes the probability from that
    /// party. With no heroes, or a probability of zero or less, it shows an alert and starts
    /// nothing. Below 50 it starts only after the player confirms. Otherwise it starts at once.
    /// </summary>
    public void StartAdventure(List<int> finalParty)
    {
        List<HirableHeroData> heroes = finalParty.Select(item => Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(item)).ToList();
        float successProbability = CalculateSuccessProbability(heroes, _data.adventureData.TableData);
        if (successProbability <= 0 || finalParty.Count == 0)
        {
            DialogDataAlert dialog = new DialogDataAlert(LanguageManagerExtension.ToLocalized("dungeon_caution_title"), LanguageManagerExtension.ToLocalized("str_not_enought_hero", "[Not Enough Heroes]"), null);
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
        }
        else if (successProbability < 50f)
        {
            DialogDataConfirm dialog = new DialogDataConfirm(LanguageManagerExtension.ToLocalized("dungeon_caution_title"), LanguageManagerExtension.ToLocalized("adventure_low_success_probability"),
                                                   () =>
                                                   {
                                                       AdventureStart(successProbability);
                                                   });
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
        }
        else
        {
            AdventureStart(successProbability);
        }
    }

    /// <summary>
    /// Sends the ids in _data.SelectedHeroes, the adventure id and the probability as JSON. Only
    /// the success callback changes local state: it records the run, closes the dialog, counts the
    /// try, fires the state callback and clears the selection. The failure callback does nothing.
    /// </summary>
    private void AdventureStart(float successProbability)
    {
        JSONObject obj = new JSONObject();
        JSONArray jsArr = new JSONArray();

        // Ids copied at send time, so the run recorded locally matches what was sent even if
        // SelectedHeroes changes before the reply.
        List<int> heroIds = new List<int>();

        for (int i = 0; i < _data.SelectedHeroes.Count; ++i)
        {
            jsArr.Add(_data.SelectedHeroes[i]);
            heroIds.Add(_data.SelectedHeroes[i]);
        }

        obj.Add("heroes", jsArr);
        obj.Add("adventure_id", _data.adventureData.AdventureID);
        obj.Add("success_rate", successProbability);

        APIHelper.AdventureStart(obj, (json) =>
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ExcuteAdventure(_data.adventureData.AdventureID, heroIds.ToArray(), successProbability);
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.AdventureDispatch);
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AdventureTry();
            _data.ChangeStateCallBack();
            // Cleared last, after every use of the ids above.
            _data.SelectedHeroes.Clear();
        }
        , (json) =>
        {

        });
    }

    /// <summary> Function to calculate the adventure success probability with given heroes for this particualr adventure </summary>
    public static float CalculateSuccessProbability (List<HirableHeroData> heroes, CSVData.AdventureData adventureData)
    {
        // A null or empty party gives 0. Otherwise the base rate depends on the average enchant
        // level against SuitableDifficulty. Each slot left empty below DispatchNumber then costs
        // AdventureHeroShortage. Trait bonuses are added once per trait for the whole party, and
        // the total is clamped.
        float successProbability = 0;

        if(heroes == null || heroes.Count <= 0)
        {
            return successProbability;
        }

        // the average hero level
        float averageHeroEnchantLevel = heroes.Sum(hero => hero.EnchantLevel) / heroes.Count;

        // base probability
        if(averageHeroEnchantLevel >= adventureData.SuitableDifficulty)
        {
            // At or above the suitable level, the full MaximumSuccessRate applies.
            successProbability = adventureData.MaximumSuccessRate;
        }
        else
        {
            // Below the suitable level the rate ramps linearly. With example values
            // MaxAdventureSuccessLevel 100, average 8, suitable 10, MaximumSuccessRate 90 and
            // ShortfallPenalty 10: (8 + 100 - 10) / 100 × (90 - 10) = 78.4. An average far below
            // suitable can push this negative; the final clamp raises it back to 0.
            successProbability = averageHeroEnchantLevel + ConstantValue.MaxAdventureSuccessLevel - adventureData.SuitableDifficulty;
            successProbability /= ConstantValue.MaxAdventureSuccessLevel;
            successProbability *= (adventureData.MaximumSuccessRate - adventureData.ShortfallPenalty);
        }

        // With 4 slots and 3 heroes, one AdventureHeroShortage is subtracted. The clamp keeps the
        // count from going negative if more heroes than slots are passed.
        successProbability -= Mathf.Clamp(adventureData.DispatchNumber - heroes.Count, 0, adventureData.DispatchNumber) * ConstantValue.AdventureHeroShortage;

        // Shared by every hero, so each trait's bonus is counted once, for the first hero in list
        // order that matches it.
        Dictionary<CSVData.AdventureData.BONUS, bool> duplicationBlocker = new Dictionary<CSVData.AdventureData.BONUS, bool>();

        successProbability += heroes.Sum(hero => GetBonus(hero, adventureData, duplicationBlocker).value);

        // Keeps the result between 0 and MaxAdventureSuccessLevel, however large the bonuses are.
        return Mathf.Clamp(successProbability, 0, ConstantValue.MaxAdventureSuccessLevel);
    }

    /// <summary>
    /// Tests the hero against area, race, class and gender in that order. For each match not
    /// already recorded in bonuseApplied, it adds that trait's table bonus to value and 1 to count,
    /// then records the trait so later calls sharing the dictionary skip it. With null, a fresh
    /// dictionary is used, so the result covers this hero alone. A match is counted whatever the
    /// sign of the bonus.
    /// </summary>
    public static BounsValueSet GetBonus (HirableHeroData hero, CSVData.AdventureData adventureData, Dictionary<CSVData.AdventureData.BONUS, bool> bonuseApplied)
    {
        BounsValueSet ret = new BounsValueSet();

        if(bonuseApplied == null)
        {
            bonuseApplied = new Dictionary<CSVData.AdventureData.BONUS, bool>();
        }

        if (!bonuseApplied.ContainsKey(CSVData.AdventureData.BONUS.AREA) && hero.TableData.Profile.Area == adventureData.TraitArea)
        {
            bonuseApplied[CSVData.AdventureData.BONUS.AREA] = true;
            ret.value += adventureData.TraitAreaBonus;
            ++ret.count;
        }
        if (!bonuseApplied.ContainsKey(CSVData.AdventureData.BONUS.RACE) && hero.TableData.Profile.Race == adventureData.TraitGroup)
        {
            bonuseApplied[CSVData.AdventureData.BONUS.RACE] = true;
            ret.value += adventureData.TraitGroupBonus;
            ++ret.count;
        }
        if (!bonuseApplied.ContainsKey(CSVData.AdventureData.BONUS.CLASS) && hero.TableData.Profile.Class == adventureData.TraitClass)
        {
            bonuseApplied[CSVData.AdventureData.BONUS.CLASS] = true;
            ret.value += adventureData.TraitClassBonus;
            ++ret.count;
        }
        if (!bonuseApplied.ContainsKey(CSVData.AdventureData.BONUS.GENDER) && hero.TableData.Profile.Gender == adventureData.TraitSex)
        {
            bonuseApplied[CSVData.AdventureData.BONUS.GENDER] = true;
            ret.value += adventureData.TraitSexBonus;
            ++ret.count;
        }

        return ret;
    }

    /// <summary>
    /// Sort rule for the selector: the hero with more matched traits comes first, since the sign of
    /// (count_Y - count_X) is negative when x has more. Ties fall back to HirableHeroData.Comparer.
    /// </summary>
    public int CompareHeroForAdventrue(HirableHeroData x, HirableHeroData y)
    {
        int count_X = GetBonus(x, _data.adventureData.TableData, null).count;
        int count_Y = GetBonus(y, _data.adventureData.TableData, null).count;

        if(count_X != count_Y)
        {
            return Math.Sign(count_Y - count_X);
        }

        return HirableHeroData.Comparer(x, y);
    }
}
