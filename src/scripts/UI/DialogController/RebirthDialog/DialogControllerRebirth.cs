/*
 * Runs the rebirth dialog. Build shows the rune stone reward and the gem costs, enables each
 * buffed button only when the player has enough gems, and seeds a working copy of the party. The
 * party dialog edits only this copy. DoRebirth checks the preconditions, asks the player to
 * confirm, and sends the revival request to the server. On success the reply resets stage, party,
 * gold and quests, then a rebirth animation plays. When the fade covers the screen, the dialogs
 * close and the battle restarts.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static CSVData;
using static PlayerData;

public class DialogControllerRebirth : DialogController
{
    /// <summary>
    /// The enum value is sent to the server as an int (0, 1, 2), and DoRebirth maps it to a reward
    /// multiplier of 1, 2 or 3.
    /// </summary>
    enum BUFF_TYPE
    {
        normal,
        plus100,
        plus200,
    }

    private DialogDataRebirth _data;
    /// <summary>
    /// Working copy of the party, seeded from the saved party and changed only by the
    /// organize-party callback until a rebirth succeeds.
    /// </summary>
    private List<int> _currentPartyMemberIDs;

    public int SelectedWorld;
    public HeroSlot[] CurrentPartyMembers;
    public Text RebirthDescription;
    public Text GemCostText;
    public Text GemCostText200;
    public Text RebirthPartyText;
    public Text RebirthPartyDescriptionText;
    public Text ConfirmText;
    public Text RunestoneRewardText;
    public Text RuneStonRewardTitle;
    public Text RebirthRewardEnchantedButton;
    public Text RebirthRewardEnchantedButtonPlus200;
    public Text RebirthTitleText;
    public Text RebirthButtonText;
    public GameObject FirstRebirthRewardButton;
    public Button RebirthButton;
    public Button BuffedRebirthBtn;
    public Button BuffedPlus200RebirthBtn;
    public EventTagController EventTag;
    public EventTagController NormalEventTag;
    public EventTagController BuffedPlusEventTag;
    public EventTagController BuffedPlus200EventTag;
    int enchantedRebirthCost;
    int moreEnchantedRebirthCost;
    public Button RebirthRewardInformButton;
    public Button MakePartyButton;
    public double CurrentRunstonReward;

    /// <summary>
    /// When true, later Builds keep the edited party and world. Only OnClickExit sets it back to
    /// false.
    /// </summary>
    private bool _isInitialized;

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Term-event bonus for rebirth as a percentage; it is only used for the displayed event line.
    /// </summary>
    float bonus;
    public override void Build(DialogData data)
    {
        if (data is DialogDataRebirth == false)
        {
            return;
        }
        _data = data as DialogDataRebirth;
        bonus = Singleton.Normal<EventManager>.Instance.GetTermEvent(EventManager.TERM_BONUS.REBIRTH);
        // Base reward scaled by the goddess-blessing percentage. For example, a base of 1000 with
        // a blessing of 20 gives 1000 × 1.2 = 1200.
        CurrentRunstonReward = RebirthRunestoneReward() * (1 + (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.GoddessBlessingValue) / 100f));
        double axiumRunston = RebirthRunestoneReward();
        double additiveRunston = CurrentRunstonReward - axiumRunston;
        // Shows the base reward, then the blessing extra (200 in the example) only when it is
        // non-zero, then the event bonus, which is bonus% of the blessed reward. That event amount
        // is not added to CurrentRunstonReward.
        RunestoneRewardText.text = string.Format("{0} {1} {2}", StringUtil.BigNumberToString(axiumRunston),
            additiveRunston == 0 ? string.Empty : string.Format("<color=#5ED88CFF> + {0}</color>", StringUtil.BigNumberToString(additiveRunston)),
            bonus > 0 ? string.Format("<color=#FF7F00FF> + {0} (이벤트)</color>", StringUtil.BigNumberToString(CurrentRunstonReward * (bonus / 100))) : string.Empty); 
        RuneStonRewardTitle.text = ConstantValue.rebirthRunestoneRewardTitle.ToLocalized();
        RebirthRewardEnchantedButton.text = ConstantValue.rebirthEnchantedButton.ToLocalized();
        RebirthRewardEnchantedButtonPlus200.text = "rebirth_enchant_button_200".ToLocalized();
        RebirthPartyText.text = ConstantValue.rebirthPartyChangeText.ToLocalized();
        
        RebirthDescription.text = ConstantValue.rebirthUpperText.ToLocalized();
        ConfirmText.text = ConstantValue.confirmText.ToLocalized();
        RebirthPartyDescriptionText.text = ConstantValue.rebirthPartyDescription.ToLocalized();

        EventTag.SetEventTag(EventManager.KIND_OF_EVENT.REBIRTH);
        NormalEventTag.SetEventTag(EventManager.KIND_OF_EVENT.REBIRTH);
        // Each buffed tag first tries the tag keyed by its cost constant; if that call returns
        // false, it falls back to the rebirth event tag with index 1 or 2.
        if (!BuffedPlusEventTag.SetEventTag("power_revival_gem_cost"))
            BuffedPlusEventTag.SetEventTag(EventManager.KIND_OF_EVENT.REBIRTH, 1);
        if (!BuffedPlus200EventTag.SetEventTag("enchanted_plus_200rebirth_cost"))
            BuffedPlus200EventTag.SetEventTag(EventManager.KIND_OF_EVENT.REBIRTH, 2);

        // Both gem costs are read from event constants on each Build, so they reflect the current
        // event values.
        enchantedRebirthCost = Singleton.Normal<EventManager>.Instance.GetConstantValue("power_revival_gem_cost", string.Empty);
        moreEnchantedRebirthCost = Singleton.Normal<EventManager>.Instance.GetConstantValue("enchanted_plus_200rebirth_cost", string.Empty);

        GemCostText.text = enchantedRebirthCost.ToString();
        GemCostText200.text = moreEnchantedRebirthCost.ToString();

        SetBuffedRebirthButton();

        // The party and world are seeded only on the first Build after opening, so a rebuild after
        // organizing the party keeps the player's edits.
        if (_isInitialized == false)
        {
            _currentPartyMemberIDs = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList.ToList();
            SelectedWorld = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentSelectedWorld);
            _isInitialized = true;
        }
        RefreshParty();

        RebirthTitleText.text = "rebirth".ToLocalized();
        RebirthButtonText.text = "rebirth_button".ToLocalized();

        // The first-rebirth reward button is shown only while the accrued-rebirth achievement is
        // below 1.
        FirstRebirthRewardButton.SetActive(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH] < 1);

        // Listeners are cleared first so that repeated Builds do not stack several image-view
        // handlers on the button.
        RebirthRewardInformButton.onClick.RemoveAllListeners();
        RebirthRewardInformButton.onClick.AddListener(() =>
        {
            // The reward image is loaded from a path ending in the current language's two-letter
            // ISO code.
            string path = string.Format("rebirth_reward/rebirth_reward_{0}", Singleton.Normal<LanguageManager>.Instance.GetIso2());
            var sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(path);
            Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataImageView(sprite));
        });
    }

    void SetBuffedRebirthButton()
    {
        // A buffed button is interactable only when the gem count is at least its cost. For
        // example, 150 gems against a cost of 200 disables it.
        BuffedRebirthBtn.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem >= enchantedRebirthCost;
        BuffedPlus200RebirthBtn.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem >= moreEnchantedRebirthCost;
    }

    public void OnClickMakeParty()
    {
        UISoundController.Play(UISoundType.Button);
        // The party does not have to be full, can hold up to the normal battle maximum, and can
        // use only hired hirable heroes. The confirm callback replaces the working copy and
        // redraws the slots, but it does not save anything to PlayerData.
        var data = new DialogDataOrganizeParty(
            "party_organize",
            "rebirth_party_desc",
            false,
            ConstantValue.NormalBattleMaxNumOfPartyMember,
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHirableCharacterIds(),
            _currentPartyMemberIDs,
            (heroIdList) =>
            {
                _currentPartyMemberIDs = heroIdList;
                RefreshParty();
            });
        Singleton.Normal<DialogManager>.Instance.PushFirst(data);
    }

    public void OnClickRebirthNormal()
    {
        DoRebirth(BUFF_TYPE.normal);
    }

    public void OnClickRebirthPlus100()
    {
        DoRebirth(BUFF_TYPE.plus100);
    }

    public void OnClickRebirthPlus200()
    {
        DoRebirth(BUFF_TYPE.plus200);
    }

    void DoRebirth(BUFF_TYPE buffType)
    {
        UISoundController.Play(UISoundType.Button);
        DialogData warningDialog = null;
        // The stage minimum is skipped when the config unlocks all content. The stage check comes
        // first, so a low stage is reported even if the party is also empty.
        if (PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage) < ConstantValue.RebirthRequiredMinimumStage && !Singleton.MonoBehaviour<Config>.Instance.UnlockAllContent)
        {
            string warningText = string.Format("rebirth_minimun_stage_fail".ToLocalized(), ConstantValue.RebirthRequiredMinimumStage);
            warningDialog = new DialogDataFadeAlert(warningText);
        }
        else if (_currentPartyMemberIDs.Count <= 0)
        {
            warningDialog = new DialogDataFadeAlert("party_has_no_member".ToLocalized());
        }

        if (warningDialog != null)
        {
            Singleton.Normal<DialogManager>.Instance.PushFirst(warningDialog);
            return;
        }

        // The reward is floored before the buff multiplier. For example, 1234.7 becomes 1234, then
        // 2468 for plus100 or 3702 for plus200.
        var getrunstone = System.Math.Floor(CurrentRunstonReward);

        // The analytics tag and "LastRebirthStage" are written before the confirmation dialog is
        // pushed.
        Singleton.MonoBehaviour<Analytics>.Instance._upgradeRebirth = buffType.ToString();
        PlayerPrefs.SetInt("LastRebirthStage", PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage));
        var title = string.Empty;
        var content = string.Empty;
        int cost = 0;
        switch (buffType)
        {
            case BUFF_TYPE.normal:

                title = "title_normal_rebirth_popup".ToLocalized();
                content = "desc_normal_rebirth_popup".ToLocalized();
                getrunstone *= 1;
                break;
            case BUFF_TYPE.plus100:
                title = "title_buffed_rebirth_popup".ToLocalized();
                content = string.Format("desc_buffed_rebirth_popup".ToLocalized(), enchantedRebirthCost);
                cost = enchantedRebirthCost;
                getrunstone *= 2;                
                break;
            case BUFF_TYPE.plus200:
                title = "title_buffed_plus200_rebirth_popup".ToLocalized();
                content = string.Format("desc_buffed_plus200_rebirth_popup".ToLocalized(), moreEnchantedRebirthCost);
                cost = moreEnchantedRebirthCost;
                getrunstone *= 3;
                break;
        }

        // The server gets the string "false" when the necklace-disable key exists, otherwise
        // "true".
        string necklace_of_memories = PlayerPrefs.HasKey(ConstantValue.NecklaceOfMemoriesDisable) ? "false" : "true";

        switch (buffType)
        {
            // A normal rebirth uses a plain confirm dialog; both buffed rebirths use a gem-cost
            // confirm dialog with the matching cost. The revival request is sent only when the
            // player confirms.
            case BUFF_TYPE.normal:
                var dialogData = new DialogDataConfirm(title, content,
                    () =>
                    {
                        APIHelper.Revival(
                            PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage), (int)buffType, getrunstone, necklace_of_memories,
                            (result) =>
                            {
                                RevivalSuccess(result);
                            },
                            (result) =>
                            {
                                RevivalFail(result);
                            });
                    });
                Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
                break;
            case BUFF_TYPE.plus100:
            case BUFF_TYPE.plus200:
                var dialogData2 = new DialogDataConfirmCost(title, content, COST_TYPE.GEM, cost, () =>
                {
                    APIHelper.Revival(
                        PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage), (int)buffType, getrunstone, necklace_of_memories,
                        (result) =>
                        {
                            RevivalSuccess(result);
                        },
                        (result) =>
                        {
                            RevivalFail(result);
                        });
                })
                {
                };
                Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData2);
                break;

        }

    }

    void RevivalSuccess(JSONObject result)
    {
        // The local rebirth counter is read and incremented here, but it is stored only after the
        // server result has been applied.
        int rebirthCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), 0);
        ++rebirthCount;
        Singleton.MonoBehaviour<QuestManager>.Instance.StopAllQuests();

        ExcuteFadeinAndSetDataForRebirth(result);

        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), rebirthCount);

        // The battle stays stopped until the fade callback restarts it after OnRebirth.
        Singleton.MonoBehaviour<BattleManager>.Instance.StopBattle = true;

        DialogDataRebirthAnimation data = new DialogDataRebirthAnimation(
            callBackFadeinStart: () =>
        {

        },
        callbackFadeInMost: () =>
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Reward);
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Rebirth);

            Singleton.Normal<PlayerPrefsManager>.Instance.IsBlock_NormalBattleCurrentStage = false;
            Singleton.Normal<PlayerPrefsManager>.Instance.IsBlock_NormalBattleCurrentStep = false;

            Singleton.MonoBehaviour<BattleManager>.Instance.OnRebirth();

            Singleton.MonoBehaviour<BattleManager>.Instance.StopBattle = false;
        },
        callbackAfterAnimation: null);

        Singleton.Normal<DialogManager>.Instance.PushFirst(data);
    }

    void RevivalFail(JSONObject result)
    {
        // A failed request only brings the buttons back to their usual state; no player data is
        // changed.
        RebirthButton.interactable = true;
        SetBuffedRebirthButton();
    }

    public void OnClickWorld(int worldID)
    {
        SelectedWorld = worldID;
    }

    public void OnClickExit()
    {
        UISoundController.Play(UISoundType.Button);
        // Clearing the flag makes the next opening reseed the party and world from saved data.
        _isInitialized = false;
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialogOnce(DialogType.Rebirth);
    }

    public void RefreshParty()
    {
        // Each slot at an index below the party size shows that hero; every remaining slot is
        // cleared.
        for (int i = 0; i < CurrentPartyMembers.Length; ++i)
        {
            if (i < _currentPartyMemberIDs.Count)
            {
                var data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(_currentPartyMemberIDs[i]);
                var chData = Singleton.Normal<CharacterManager>.Instance.GetTableData(data.TableId);
                CurrentPartyMembers[i].DisplayHero(_currentPartyMemberIDs[i]);

            }
            else
            {                

                CurrentPartyMembers[i].ClearDisplay();
            }
        }
    }

    /// <summary>
    /// Applies the server's revival reply. It stores rune stones and gems, moves the player to the
    /// returned stage at step 1 in world 1, rebuilds the saved party from the working copy with
    /// every member at level 1, zeroes gold, clears quests, and saves. It finishes by calling the
    /// opener's UpdateUI callback.
    /// </summary>
    void ExcuteFadeinAndSetDataForRebirth(JSONObject result)
    {
        RebirthButton.interactable = true;
        SetBuffedRebirthButton();

        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetRuneStone(result["rune_stone"].Number);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem((int)result["gem"].Number);

        int stage = (int)result["stage"].Number;
        int accurStage = (int)result["accrue_stage"].Number;
        // The area is the stage divided by 10 with integer division; stage 37 gives area 3.
        int currentArea = stage / 10;

        PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentSelectedWorld, 1);
        PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentArea, currentArea);
        PlayerPrefs.SetInt(ConstantValue.PlayerAccrueStageCount, accurStage);

        Singleton.Normal<PlayerPrefsManager>.Instance.Set_NormalBattleCurrentStage(stage);
        // The stage and step are blocked right after being set, which keeps them fixed until the
        // fade callback unblocks them.
        Singleton.Normal<PlayerPrefsManager>.Instance.IsBlock_NormalBattleCurrentStage = true;

        Singleton.Normal<PlayerPrefsManager>.Instance.Set_NormalBattleCurrentStep(1);
        Singleton.Normal<PlayerPrefsManager>.Instance.IsBlock_NormalBattleCurrentStep = true;

        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ClearNormalBattlePartyMember();
        for (int i = 0; i < _currentPartyMemberIDs.Count; ++i)
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AddNormalBattlePartyMember(_currentPartyMemberIDs[i]);
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SaveNormalBattlePartyMemberLevel(i, 1);
        }
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(0);
        CoinEffectController.SetAllCoinsValue(0d);
        

        Singleton.MonoBehaviour<QuestManager>.Instance.ClearQuest(true);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Rebirth();
        PlayerPrefs.Save();
        _data.UpdateUI();
    }

    /// <summary>
    /// The reward grows exponentially with the current stage, times an extra factor for each full
    /// 50 stages. Stage 120 gives RunestoneAdditive² × base × runeStoneIncreasementFactor¹²⁰, and
    /// stage 0 gives exactly the base value.
    /// </summary>
    double RebirthRunestoneReward()
    {
        double runstoneValue = 0;
        int currentStage = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage);
        double baseValue = ConstantValue.baseRunestoneRewardForRebirth;
        int additiveFactor = currentStage / 50;

        runstoneValue = (System.Math.Pow(ConstantValue.RunestoneAdditive, additiveFactor)) * baseValue * (System.Math.Pow(ConstantValue.runeStoneIncreasementFactor, currentStage));

        return runstoneValue;
    }

}
