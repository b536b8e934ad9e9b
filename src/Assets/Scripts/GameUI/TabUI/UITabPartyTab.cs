/*
 * Drives the party tab: party member slots, three player skill buttons with live countdowns, and
 * an all-level-up button that repeats while held. RedrawParty rebuilds the slots from the player's
 * normal battle party ID list. It runs on OnEnter, on every PartyProperty notification, after a
 * confirmed member add and from the rebirth dialog's callback. Update does nothing until
 * Initialize has run, then reads each skill's state from BattleManager every frame. Adding a
 * member goes OpenPartyAdd, then the add-member dialog, then AddMember, then a confirm dialog, and
 * only the confirm callback changes PlayerData. Holding the level-up button sets _macroOn and
 * starts a coroutine that repeats OnClickAllLevelUpBtn until release clears the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIComponentPartyTab : UIComponent
{
    public const int playerSKillToShow = 3;

    public GridLayoutGroup Layout;
    public Button AllLevelUpBtn;
    public Button RebirthButton;
    public Button PlayerSkillFirst;
    public Button PlayerSkillSecond;
    public Button PlayerSkillThird;

    public UnityEngine.UI.Image[] PlayerSkills;
    /// <summary>
    /// Parallel to PlayerSkills and filled by index in Awake, so entry i animates PlayerSkills[i];
    /// Update indexes this, PlayerSkills, PlayerSkillsInfo and PlayerSkillActiveEffect up to 3, so
    /// each needs at least three entries.
    /// </summary>
    private UIImageColorAnimator[] PlayerSkillImageAnimator;
    public UnityEngine.UI.Text[] PlayerSkillsInfo;
    public ParticleRotater[] PlayerSkillActiveEffect;

    public Text RebirthButtonText;

    private bool _isInitialize;
    private bool _macroOn;

    private PartyMemberListItem[] heroList;
    /// <summary>
    /// Slots are collected lazily on first access, including inactive children, in hierarchy order;
    /// each is hidden and given its position as Index, so slot i pairs with party ID entry i in
    /// RedrawParty.
    /// </summary>
    private PartyMemberListItem[] HeroList
    {
        get
        {
            if (heroList == null)
            {
                heroList = Layout.transform.GetComponentsInChildren<PartyMemberListItem>(true);
                for (int i = 0; i < heroList.Length; i++)
                {
                    heroList[i].gameObject.SetActive(false);
                    heroList[i].Index = i;
                }
            }
            return heroList;
        }
    }

    /// <summary>
    /// AddMember reveals a new locked slot only while the party holds fewer than this many members.
    /// </summary>
    const int maxHeroLength = 5;

    protected override void Awake()
    {
        base.Awake();
        _isInitialize = false;
        _macroOn = false;
        PlayerSkillImageAnimator = new UIImageColorAnimator[PlayerSkills.Length];
        for (int i = 0; i < PlayerSkills.Length; ++i)
        {
            PlayerSkillImageAnimator[i] = PlayerSkills[i].GetComponent<UIImageColorAnimator>();
        }
    }

    protected override void Start()
    {
        base.Start();
        // Any PartyProperty notification redraws every slot through RedrawParty.
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PartyProperty, RedrawParty);

        for (int i = 0; i < PlayerSkillsInfo.Length; ++i)
            PlayerSkillsInfo[i].font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();

        RebirthButtonText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        RebirthButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("rebirth", string.Empty);

        // Existing listeners are cleared first so each button fires only the one skill attached
        // below.
        this.PlayerSkillFirst.onClick.RemoveAllListeners();
        this.PlayerSkillFirst.onClick.AddListener(() =>
        {
            OnClickPlayerSkill(PlayerSkill.TYPE.THUNDERBOLT);
        });

        this.PlayerSkillSecond.onClick.RemoveAllListeners();
        this.PlayerSkillSecond.onClick.AddListener(() =>
        {
            OnClickPlayerSkill(PlayerSkill.TYPE.SWIFT);
        });

        this.PlayerSkillThird.onClick.RemoveAllListeners();
        this.PlayerSkillThird.onClick.AddListener(() =>
        {
            OnClickPlayerSkill(PlayerSkill.TYPE.FURY);
        });
    }

    public void Update()
    {
        // Initialize is the only place that sets this flag, so countdowns start only after it has
        // run.
        if (_isInitialize == false)
            return;

        if(PlayerSkills == null)
            return;

        // Off the party tab, effects and color animators are turned off but labels keep their last
        // text.
        if (this.GameSceneController.StateController.CurrentUIComponentType != StateController.UIComponentType.PARTY)
        {
            for (int i = 0; i < 3; i++)
            {
                PlayerSkillActiveEffect[i].gameObject.SetActive(false);
                PlayerSkillImageAnimator[i].IsUpdate = false;
            }

            return;
        }

        for (int i = 0; i < 3; i++)
        {
            // The loop index is cast to the skill type, so slot order must follow the enum order;
            // OnClickPlayerSkill and the SEALED branch rely on the same mapping.
            PlayerSkill.TYPE type = (PlayerSkill.TYPE)i;

            switch (Singleton.MonoBehaviour<BattleManager>.Instance.GetSkillState(type))
            {
                case PlayerSkill.State.ACTIVATED:
                    {
                        // The image color is not set here; the color animator is switched on
                        // instead.
                        Color c = new Color(1f, 1f, 1f, 1f);
                        // Remaining seconds become mm:ss, e.g. 125.7 gives min (int)2.095 % 60 = 2
                        // and sec 125 % 60 = 5, shown as "02 : 05"; minutes wrap at an hour, so
                        // 3700 shows "01 : 40".
                        int min = (int)(Singleton.MonoBehaviour<BattleManager>.Instance.GetRemainedActivatedTime(type) / 60) % 60;
                        int sec = (int)(Singleton.MonoBehaviour<BattleManager>.Instance.GetRemainedActivatedTime(type)) % 60;

                        PlayerSkillsInfo[i].text = string.Format("{0} : {1}", min.ToString("D2"), sec.ToString("D2"));

                        PlayerSkillActiveEffect[i].gameObject.SetActive(true);
                        PlayerSkillImageAnimator[i].IsUpdate = true;
                    }
                    break;

                case PlayerSkill.State.ON_COOL:
                    {
                        // Cooling skills are darkened to 0.4 grey and show the cooldown in the
                        // same mm:ss form.
                        Color c = new Color(0.4f, 0.4f, 0.4f, 1f);
                        PlayerSkills[i].color = c;

                        int min = (int)(Singleton.MonoBehaviour<BattleManager>.Instance.GetRemaindCoolTime(type) / 60) % 60;
                        int sec = (int)(Singleton.MonoBehaviour<BattleManager>.Instance.GetRemaindCoolTime(type)) % 60;

                        PlayerSkillsInfo[i].text = string.Format("{0} : {1}", min.ToString("D2"), sec.ToString("D2"));

                        PlayerSkillActiveEffect[i].gameObject.SetActive(false);
                        PlayerSkillImageAnimator[i].IsUpdate = false;
                    }
                    break;

                case PlayerSkill.State.ON_READY:
                    {
                        // A ready skill shows no label and its image returns to full white.
                        PlayerSkillsInfo[i].text = string.Empty;
                        Color c = new Color(1f, 1f, 1f, 1f);
                        PlayerSkills[i].color = c;

                        PlayerSkillActiveEffect[i].gameObject.SetActive(false);
                        PlayerSkillImageAnimator[i].IsUpdate = false;
                    }
                    break;

                case PlayerSkill.State.SEALED:
                    // The unlock stage is picked per skill; any index other than THUNDERBOLT or
                    // SWIFT takes the third constant, and the localized text is formatted with
                    // that stage as its argument.
                    int unlockStage = 0;
                    if (i == (int)PlayerSkill.TYPE.THUNDERBOLT)
                    {
                        unlockStage = ConstantValue.NormalBattleRequiredStageCountPlayerSkillFirstOpen;
                    }
                    else if (i == (int)PlayerSkill.TYPE.SWIFT)
                    {
                        unlockStage = ConstantValue.NormalBattleRequiredStageCountPlayerSkillSecondOpen;
                    }
                    else
                    {
                        unlockStage = ConstantValue.NormalBattleRequiredStageCountPlayerSkillThirdOpen;
                    }

                    PlayerSkillsInfo[i].text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.PlayerSkillOpenRequiredStageText, string.Empty), unlockStage);

                    Color color = new Color(0.5f, 0.5f, 0.5f, 1f);
                    PlayerSkills[i].color = color;

                    PlayerSkillActiveEffect[i].gameObject.SetActive(false);
                    PlayerSkillImageAnimator[i].IsUpdate = false;
                    break;
            }
        }
    }

    public void OnClickPlayerSkill(PlayerSkill.TYPE skillType)
    {
        // Activation is requested whatever the skill's state; only types whose value is greater
        // than THUNDERBOLT are reported to Analytics.
        Singleton.MonoBehaviour<BattleManager>.Instance.ActivatePlayerSkill(skillType, false);
        if(skillType > PlayerSkill.TYPE.THUNDERBOLT)
            Singleton.MonoBehaviour<Analytics>.Instance.UseSkill((int)skillType);

        // When muted, both the button click and the skill's own sound are skipped, but activation
        // has already happened.
        if (EffectSoundManager.Mute == true)
            return;

        UISoundController.Play(UISoundType.Button);
        // The AudioSource is taken from the skill image at the type's integer value.
        PlayerSkills[(int)skillType].GetComponent<AudioSource>().Play();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        RedrawParty();
    }

    public override void OnExit()
    {
        base.OnExit();
    }
    
    public override void Initialize()
    {
        // Setting the flag here is what lets Update begin working; the button label is localized
        // on every call.
        if (_isInitialize == false)
            _isInitialize = true;

        base.Initialize();

        AllLevelUpBtn.GetComponentInChildren<Text>().text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("all_level_up", string.Empty);
        AllLevelUpBtn.GetComponentInChildren<Text>().font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
    }

    public void RedrawParty()
    {
        // Example with two members and five slots: slots 0 and 1 are filled with hero data, slot 2
        // shows as locked with its ready and dead panels hidden, slots 3 and 4 are hidden; a full
        // party shows no locked slot.
        int[] mainPartyIds = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList;
        for (int i = 0; i < HeroList.Length; i++)
        {
            if (i < mainPartyIds.Length)
            {
                HirableHeroData heroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(mainPartyIds[i]);
                HeroList[i].Init(heroData);
            }
            else if (i == mainPartyIds.Length)
            {
                HeroList[mainPartyIds.Length].gameObject.SetActive(true);
                HeroList[mainPartyIds.Length].HeroSpawnedReadyPanel.SetActive(false);
                HeroList[mainPartyIds.Length].HeroDeadPanel.SetActive(false);
                HeroList[mainPartyIds.Length].SetLock();
            }
            else
            {
                HeroList[i].gameObject.SetActive(false);
            }
        }
    }

	public void OpenPartyAdd(int index)
	{
        // An open add-member dialog is closed first so a fresh one replaces it rather than
        // stacking.
        if(Singleton.Normal<DialogManager>.Instance.IsActive(DialogType.AddPartyMember) == true)
	        Singleton.Normal<DialogManager>.Instance.PopTargetedDialogOnce(DialogType.AddPartyMember);
        

        // The scan stops at the first hired hero not found in the party, so the count is only ever
        // 0 or 1; the inner flag turns true when the hero is found in the party.
        var addedHeroCount = 0;
        int[] HiredHeros = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHeroIdArray();
        for (int i = 0; i < HiredHeros.Length; i++)
        {
            var heroIsNotInNormalBattlePartyMemberIDList = false;
            for (int j = 0; j < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList.Length; j++)
            {
                if (HiredHeros[i] == Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList[j])
                {
                    heroIsNotInNormalBattlePartyMemberIDList = true;
                    break;
                }
            }

            if (!heroIsNotInNormalBattlePartyMemberIDList)
            {
                addedHeroCount = addedHeroCount + 1;
                break;
            }
        }

        // The add-member dialog receives AddMember as its selection callback; with no free hero a
        // 1.5 second fade alert is shown instead.
        if (addedHeroCount > 0)
        {
            var addPartyMemberData = new DialogDataAddPartyMember(AddMember);
            Singleton.Normal<DialogManager>.Instance.PushFirst(addPartyMemberData);
        }
        else
        {
            var fadeAlertData = new DialogDataFadeAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("party_add_no_member", string.Empty), null, 1.5f);
            Singleton.Normal<DialogManager>.Instance.PushFirst(fadeAlertData);
        }
	}

    public void AddMember(int selectedHeroID)
    {
        // Nothing changes until the warning is confirmed; the callback then adds the hero and
        // treats it as the last ID in the list.
        var confirmDialogData =
            new DialogDataConfirm(string.Empty, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("party_change_warning", string.Empty), () =>
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AddNormalBattlePartyMember(selectedHeroID);
                var heroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(selectedHeroID);

                var partyMemberIDList = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList;
                // The new member's slot is filled and set ready with 0, and the next slot is shown
                // locked while room remains.
                HeroList[partyMemberIDList.Length - 1].UpdateByData(heroData);
                HeroList[partyMemberIDList.Length - 1].SetReady(0);
                if (partyMemberIDList.Length < maxHeroLength)
                {
                    HeroList[partyMemberIDList.Length].gameObject.SetActive(true);
                    HeroList[partyMemberIDList.Length].SetLock();
                    var heroInfo = Singleton.Normal<CharacterManager>.Instance.GetTableData(heroData.TableId);
                    string heroType = heroInfo.CharacterCategory;
                }

                // The add-member dialog is closed and the whole party redrawn, which re-inits
                // every slot from the list.
                Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.AddPartyMember);
                RedrawParty();
            },
            string.Empty,
            string.Empty,
            null);

        Singleton.Normal<DialogManager>.Instance.PushFirst(confirmDialogData);

    }

	public void OnClickRebirthButton()
	{
        UISoundController.Play(UISoundType.Button);
        // RedrawParty is passed to the rebirth dialog as its callback.
        DialogDataRebirth dialogData = new DialogDataRebirth(RedrawParty);
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
	}

    public void OnClickShowPlayerSkillInfo()
    {
        DialogDataPlayerSkillInfo dialogData = new DialogDataPlayerSkillInfo();
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }




    public void OnClickAllLevelUpBtn()
    {
        UISoundController.Play(UISoundType.Button);
        // Members are taken in slot order, and one levels only when gold minus costs already taken
        // is strictly greater than its cost; e.g. gold 100 with costs 40, 50, 30 takes 40, then 50
        // (60 > 50), skips 30 (10 > 30 fails).
        double sumLevelUpCost = 0;
        for (int i = 0; i < HeroList.Length; i++)
        {
            if (i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList.Length && HeroList[i] != null)
            {
                var levelUpCost = Calculator.HeroLevelUpPrice(
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelOfNormalBattlePartyMemberFromID(
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList[i])
                );
                if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold - sumLevelUpCost > levelUpCost)
                {
                    HeroList[i].PlayLevelUpAnimation();
                    // This PlayerData call with the hero's ID and 1 runs for each hero that passes
                    // the check; gold itself changes only in the single SetGold below.
                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelUpPriceInHeroList(HeroList[i].HeroID, 1);
                    sumLevelUpCost += levelUpCost;
                }
            }
        }

        // All chosen costs are deducted at once, so the example above leaves 10 gold.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold - sumLevelUpCost);

        // Member slots refresh their text, then the button's interactable state is recomputed from
        // the new gold.
        var mainPartyIds = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList;
        for (int i = 0; i < HeroList.Length; i++)
        {
            if (i < mainPartyIds.Length)
            {
                HeroList[i].SetText();
            }
        }
        UpdateByPlayerData();

    }

    public void UpdateByPlayerData()
    {
        var userGold = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold;

        // Index 0 is read directly, so this needs a non-empty party list.
        var minLevelUpCost = Calculator.HeroLevelUpPrice(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelOfNormalBattlePartyMemberFromID(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList[0]));
        for (int i = 0; i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList.Length; i++)
        {
            if (minLevelUpCost > Calculator.HeroLevelUpPrice(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelOfNormalBattlePartyMemberFromID(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList[i])))
            {
                minLevelUpCost = Calculator.HeroLevelUpPrice(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelOfNormalBattlePartyMemberFromID(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList[i]));
            }
        }

        var sumLevelUpCost = 0.0;
        var commandData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList;
        for (var heroIdx = 0; heroIdx < commandData.Length; heroIdx++)
        {
            sumLevelUpCost += Calculator.HeroLevelUpPrice(
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelOfNormalBattlePartyMemberFromID(commandData[heroIdx]));
        }

        // The button is enabled only when gold covers the next level of every member at once; this
        // uses >=, so gold exactly equal to the sum enables it.
        if (userGold >= sumLevelUpCost)
        {
            AllLevelUpBtn.interactable = true;
        }
        else
        {
            AllLevelUpBtn.interactable = false;
        }
    }

    /// <summary>
    /// The argument is ignored; it closes the add-member dialog once.
    /// </summary>
    public void PartyDialogPop(int temp)
    {
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialogOnce(DialogType.AddPartyMember);
    }

    public void OnClickDownAllLevelUpButton()
    {
        // Each press starts another coroutine; release clears the shared flag, which stops every
        // running loop at its next check.
        _macroOn = true;
        StartCoroutine(AllLevelUpMacro());
    }

    public void OnClickUpAllLevelUpButton()
    {
        _macroOn = false;
    }

    private IEnumerator AllLevelUpMacro()
    {
        // The first repeat waits half a second of real time, unaffected by time scale, so a short
        // tap never enters the loop.
        yield return new WaitForSecondsRealtime(0.5f);
        while (_macroOn)
        {
            // UpdateByPlayerData runs at the end of each level-up, so repeats stop firing once
            // gold falls short, while the loop keeps polling every 0.3 seconds until release.
            if (AllLevelUpBtn.interactable)
            {
                OnClickAllLevelUpBtn();
            }
            yield return new WaitForSecondsRealtime(0.3f);
        }
    }
}
