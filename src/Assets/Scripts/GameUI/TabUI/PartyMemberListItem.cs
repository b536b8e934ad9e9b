/*
 * A party-slot row for a hired hero. It shows name, level, stats and three level-up buttons (1, 10
 * and 100 levels) with their prices, plus lock, dead and ready panels. Init binds the row to a
 * HirableHeroData and follows its IsDead and BirthTime values. UpdateByData and SetText fill the
 * row, and SetText restarts a coroutine that refreshes the stats every 0.3 seconds.
 * NotificationCenter callbacks recheck which level-up buttons the player's gold can pay for. Four
 * quick clicks or a drag on the single level-up button reveal the x10 and x100 buttons, which hide
 * again after five seconds without use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LGameScheduler;

public class PartyMemberListItem : MonoBehaviour
{
    /// <summary>
    /// Set only by UpdateByData and OnChangedHeroProperty; SetImage reads it, so one of them must
    /// run first.
    /// </summary>
    public CharacterTableData _characterTableData { get; private set; }
    /// <summary>
    /// Stays 0 until UpdateByData binds a hero; both notification handlers return early while it is
    /// 0.
    /// </summary>
    public int HeroID
    {
        get; private set;
    }

    public GameObject _lockPanel;
    public Button ButtonHeroIcon;
    public Image _classImg;
    public Image RaceImg;
    public Image HomeTownImg;
    public Image GenderImg;
    public Text GradeText;
    public Text _enchantText;
    public Text _nameText;
    public Text LevelText;
    public Button ButtonLevelUp;
    public Button ButtonLevelUpTen;
    public Button ButtonLevelUpHundred;
    public Text TextLevelUpTenDesc;
    public Text TextLevelUpHundredDesc;
    public Text TextLevelUpPrice;
    public Text TextLevelUpTenPrice;
    public Text TextLevelUpHundredPrice;
    public Text HpText;
    public Text AtkText;
    public Image AtkImg;
    public Text _pdefText;
    public Text _mdefText;
    public Text RequireTabToSpawnHero;
    public GameObject HeroSpawnedReadyPanel;
    public Text HeroSpawningText;
    public GameObject HeroDeadPanel;

    [SerializeField]
    public Animator _levelUpAnimator;
    public UIComponentPartyTab _partytab;

    public int Index;

    /// <summary>
    /// Click state shared by the level-up handlers and the countdown coroutines. The counter counts
    /// level-up clicks in the current burst. The timers hold whole seconds left before the burst
    /// ends or before the x10/x100 buttons hide.
    /// </summary>
    private bool _isAdvancedUpgradeButtonOn = false;

    private int _clickCount = 0;
    private float _clickResetTimer = 0.0f;
    private float _advancedButtonResetTimer = 0.0f;

    /// <summary>
    /// Cached and reused on every pass of the stats loop, so no new WaitForSeconds is made every
    /// 0.3 seconds.
    /// </summary>
    private WaitForSeconds waitfor300mil = new WaitForSeconds(0.3f);
    private bool _setAsReady = false;

    /// <summary>
    /// Every label here gets the string font, stats included, unlike the number font
    /// NewPartyMemberListItem uses for stats.
    /// </summary>
    private void Start()
    {
        GradeText.font = HeroSpawningText.font
            = RequireTabToSpawnHero.font
            = _mdefText.font
            = _pdefText.font
            = AtkText.font
            = HpText.font
            = TextLevelUpHundredPrice.font
            = TextLevelUpTenPrice.font
            = TextLevelUpPrice.font
            = TextLevelUpHundredDesc.font
            = TextLevelUpTenDesc.font
            = LevelText.font
            = _nameText.font
            = _enchantText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();


        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, OnChangedPlayerProperty);

        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.HeroProperty, OnChangedHeroProperty);
    }

    /// <summary>
    /// The record last given to Init; its IsDead and BirthTime values drive the dead and ready
    /// panels.
    /// </summary>
    HirableHeroData _displayingHeroData;

    /// <summary>
    /// Handle to the running stats loop, kept so SetText can stop it before starting another; at
    /// most one runs at a time.
    /// </summary>
    System.Collections.IEnumerator UpdateAbilitySequenceHandler;

    /// <summary>
    /// Loops until stopped, either by SetText restarting it or by StopAllCoroutines in
    /// OnDeActivateUpgradeButtons. After the latter, stats stay frozen until SetText runs again.
    /// </summary>
    IEnumerator UpdateAbilitySequence(HirableHeroData data)
    {
        while (true)
        {
            AbilityStyleOneBased abilityData = null;
            CharacterBase chara;
            // Uses the spawned character's live ability data when an instance exists, otherwise
            // the table's base values.
            if(data.TryGetInstnace(out chara))
            {
                abilityData = chara.abilityController.GetAbilityData();
            }
            else
            {
                abilityData = data.TableData.TableAbilityValue;
            }
            HpText.text = abilityData[AbilityEnums.ABILITY.HP].ToBigNum();
            AtkText.text = abilityData[AbilityEnums.ABILITY.ATK].ToBigNum();

            _pdefText.text = abilityData.ToDefencePct(AbilityEnums.ABILITY.P_DEF);
            _mdefText.text = abilityData.ToDefencePct(AbilityEnums.ABILITY.M_DEF);

            yield return waitfor300mil;
        }
    }

    /// <summary>
    /// The object is activated before UpdateByData so that SetText finds it active and can start
    /// the stats coroutine. BirthTime is followed only when it is below 1 at bind time. The dead
    /// state is then applied once directly from the current IsDead value.
    /// </summary>
    internal void Init(HirableHeroData targetData)
    {
        gameObject.SetActive(true);
        UpdateByData(targetData);

        _displayingHeroData = targetData;
        _displayingHeroData.IsDead.Subscribe(gameObject, SetAsDead);

        if (_displayingHeroData.BirthTime.Val < 1)
        {
            _displayingHeroData.BirthTime.Subscribe(gameObject, SetReady);
        }
        SetAsDead(_displayingHeroData.IsDead.Val);
    }

    private void SetAsDead(bool asDead)
    {
        if (asDead == false)
        {
            SetAlive();
        }
        else
        {
            SetDead();
        }
    }

    /// <summary>
    /// The localized format gets Index as its first argument and 5 as its second; with Index 3
    /// those are 3 and 5.
    /// </summary>
    public void SetLock()
    {
        _lockPanel.SetActive(true);
        HeroSpawnedReadyPanel.SetActive(false);
        RequireTabToSpawnHero.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.requiredSpawnHero, string.Empty), Index, 5);
    }

    /// <summary>
    /// A birth time above 0 hides the ready panel; 0 or below shows it.
    /// </summary>
    public void SetReady(int birthTime)
    {
        if(birthTime > 0)
        {
            HeroSpawnedReadyPanel.SetActive(false);
        }
        else
        {
            HeroSpawnedReadyPanel.SetActive(true);
        }
    }

    private void SetAlive()
    {
        if (HeroDeadPanel.activeSelf)
        {
            HeroDeadPanel.SetActive(false);
        }
    }

    private void SetDead()
    {
        HeroDeadPanel.SetActive(true);
    }

    /// <summary>
    /// Resets the click burst and hides the x10 and x100 buttons before loading the hero. The
    /// ten-level price sums HeroLevelUpPrice over levels level to level+9, and the hundred-level
    /// price over level to level+99. At level 5 that is levels 5–14 and 5–104. Each button is
    /// enabled only if Gold covers its total. Dragging the single button also reveals the advanced
    /// buttons.
    /// </summary>
    public void UpdateByData(HirableHeroData characterData)
    {
        _isAdvancedUpgradeButtonOn = false;
        ButtonLevelUpTen.gameObject.SetActive(false);
        ButtonLevelUpHundred.gameObject.SetActive(false);
        _advancedButtonResetTimer = 5.0f;
        _clickResetTimer = 2.0f;
        _clickCount = 0;

        _characterTableData = characterData.TableData;
        HeroID = characterData.Id;


        _lockPanel.SetActive(false);
        SetText();
        SetImage();
        SetReady(characterData.BirthTime.Val);
           
        int level = characterData.CurrentLevel;

        ButtonLevelUp.GetComponent<UIDragOnController>().OnDragAction = OnActivateUpgradeButtons;
        ButtonLevelUp.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= Calculator.HeroLevelUpPrice(level);
        double levelUpPriceTen = 0;
        double levelUpPriceHundred = 0;
        for (int i = 0; i < 100; i++)
        {
            if (i < 10)
                levelUpPriceTen += Calculator.HeroLevelUpPrice(level + i);

            levelUpPriceHundred += Calculator.HeroLevelUpPrice(level + i);
        }
        ButtonLevelUpTen.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= levelUpPriceTen;
        ButtonLevelUpHundred.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= levelUpPriceHundred;
    }

    /// <summary>
    /// Looks up the hero's table id through the player's record and pushes the detail dialog to the
    /// front of the DialogManager queue.
    /// </summary>
    public void OnClickHero()
    {
        UISoundController.Play(UISoundType.Button);

        var tableId = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(HeroID).TableId;

        var openDialog = new DialogDataHeroDetail(tableId, DialogDataHeroDetail.DISPLAY_FROM.PARTYTAB, DialogDataHeroDetail.DISPLAY_STATE.STATISTICS);
        var category = Singleton.Normal<CharacterManager>.Instance.GetTableData(tableId).CharacterCategory;
        Singleton.Normal<DialogManager>.Instance.PushFirst(openDialog);

    }

    /// <summary>
    /// Asks the party tab to open its add panel for this slot's Index.
    /// </summary>
    public void OnClickSummon()
    {
        UISoundController.Play(UISoundType.Button);
        _partytab.OpenPartyAdd(Index);
    }

    /// <summary>
    /// Gold is deducted and CheckHeroLevel runs only when the reported one-level price is positive.
    /// The first click of a burst starts the 2-second reset coroutine. Later clicks re-arm it. If
    /// the advanced buttons are already showing, a click extends their 5-second timer; otherwise
    /// the fourth click (count 4 &gt; 3) reveals them.
    /// </summary>
    public void OnClickLevelUp()
    {
        UISoundController.Play(UISoundType.Button);

        double levelUpPrice = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelUpPriceInHeroList(HeroID, 1);
        SetText();
        if (levelUpPrice > 0)
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold - levelUpPrice);
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CheckHeroLevel();
        }
        var heroCategory = Singleton.Normal<CharacterManager>.Instance.GetTableData(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(HeroID).TableId).CharacterCategory;
        if (_clickCount == 0)
        {
            _clickResetTimer = 2.0f;
            StartCoroutine(ClickCountResetByTimer());
            _clickCount++;
        }
        else
        {
            _clickCount++;
            _clickResetTimer = 2.0f;
            if (_isAdvancedUpgradeButtonOn)
                _advancedButtonResetTimer = 5.0f;
            else if (_clickCount > 3)
                OnActivateUpgradeButtons();
        }
    }

    /// <summary>
    /// Same flow for ten levels; a paid upgrade also restores the advanced buttons' 5-second timer.
    /// </summary>
    public void OnClickLevelUpTen()
    {
        UISoundController.Play(UISoundType.Button);
        double levelUpPrice = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelUpPriceInHeroList(HeroID, 10);
        SetText();
        if (levelUpPrice > 0)
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold - levelUpPrice);
            _advancedButtonResetTimer = 5.0f;

            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CheckHeroLevel();
        }
    }

    /// <summary>
    /// Same flow for a hundred levels, but CheckHeroLevel runs before the gold is deducted.
    /// </summary>
    public void OnClickLevelUpHundred()
    {
        UISoundController.Play(UISoundType.Button);
        double levelUpPrice = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelUpPriceInHeroList(HeroID, 100);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CheckHeroLevel();
        SetText();
        if (levelUpPrice > 0)
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGold(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold - levelUpPrice);
            _advancedButtonResetTimer = 5.0f;
        }
    }

    /// <summary>
    /// Reads level, grade and enchant from the player's record for HeroID and uses the same 10- and
    /// 100-level price sums as UpdateByData. The stats loop is stopped and restarted with the
    /// current record. It restarts only while the object is active, since Unity cannot start a
    /// coroutine on an inactive GameObject.
    /// </summary>
    public void SetText()
    {
        var player = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
        var tableData = player.GetHirableCharacterDataByID(HeroID);
        var heroData = player.GetHirableCharacterDataByID(HeroID).TableData;

        _nameText.text = heroData.Description.CharacterNameKey.ToLocalized(string.Empty);
        LevelText.text = $"Lv.{tableData.CurrentLevel}";

        GradeText.text = tableData.Grade.ToString();
        HeroSpawningText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.spawningHero, string.Empty);
        TextLevelUpTenDesc.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("level_up_ten", string.Empty);
        TextLevelUpHundredDesc.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("level_up_hundred", string.Empty);

        double levelUpPrice = Calculator.HeroLevelUpPrice(tableData.CurrentLevel);
        TextLevelUpPrice.text = StringUtil.BigNumberToString(levelUpPrice);
        double levelUpPriceTen = 0;
        double levelUpPriceHundred = 0;
        for (int i = 0; i < 100; i++)
        {
            if (i < 10)
                levelUpPriceTen += Calculator.HeroLevelUpPrice(tableData.CurrentLevel + i);

            levelUpPriceHundred += Calculator.HeroLevelUpPrice(tableData.CurrentLevel + i);
        }
        TextLevelUpTenPrice.text = StringUtil.BigNumberToString(levelUpPriceTen);
        TextLevelUpHundredPrice.text = StringUtil.BigNumberToString(levelUpPriceHundred);

        var enchantLevel = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(HeroID).EnchantLevel;
        if (enchantLevel > 0)
        {
            _enchantText.text = $"+{enchantLevel}";
        }
        else
        {
            _enchantText.text = string.Empty;
        }

        if (UpdateAbilitySequenceHandler != null)
        {
            StopCoroutine(UpdateAbilitySequenceHandler);
            UpdateAbilitySequenceHandler = null;
        }

        if (gameObject.active)
        {
            UpdateAbilitySequenceHandler = UpdateAbilitySequence(tableData);
            StartCoroutine(UpdateAbilitySequenceHandler);
        }


    }

    /// <summary>
    /// Fires the "on" trigger on the level-up animator.
    /// </summary>
    internal void PlayLevelUpAnimation()
    {
        _levelUpAnimator.SetTrigger("on");
    }

    /// <summary>
    /// Icon paths use lowercased profile names, unlike NewPartyMemberListItem. The attack icon is
    /// cleared for Magic attackers and loaded by attack type otherwise.
    /// </summary>
    public void SetImage()
    {
        CharacterProfile profile = _characterTableData.Profile;

        ButtonHeroIcon.image.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"character_icon/{_characterTableData.CharacterIconResource}");
        ButtonHeroIcon.image.SetNativeSize();
        ButtonHeroIcon.image.rectTransform.sizeDelta = new Vector2(ButtonHeroIcon.image.rectTransform.rect.width * 3f, ButtonHeroIcon.image.rectTransform.rect.height * 3f);

        _classImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_class_{profile.Class.ToString().ToLower()}");
        RaceImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_race_{profile.Race.ToString().ToLower()}");
        HomeTownImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_area_{profile.Area.ToString().ToLower()}");
        GenderImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_gender_{profile.Gender.ToString().ToLower()}");

        AtkImg.sprite = _characterTableData.AttackType == AttackType.Magic ? null : Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_status_attack_{_characterTableData.AttackType.ToString().ToLower()}");
    }

    /// <summary>
    /// Keeps one running total. It starts with the current level's price for the single button,
    /// adds levels +1 to +9 for the ten button, then continues with +10 to +99 for the hundred
    /// button. The totals match the sums in UpdateByData.
    /// </summary>
    public void OnChangedPlayerProperty()
    {
        if (HeroID == 0)
            return;
        int currentlLevel = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(HeroID).CurrentLevel;

        double levelUpPrice = Calculator.HeroLevelUpPrice(currentlLevel);
        ButtonLevelUp.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= levelUpPrice;

        int i = 1;
        for (; i < 10; ++i)
            levelUpPrice += Calculator.HeroLevelUpPrice(currentlLevel + i);

        ButtonLevelUpTen.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= levelUpPrice;
       
        for (; i < 100; ++i)
            levelUpPrice += Calculator.HeroLevelUpPrice(currentlLevel + i);

        ButtonLevelUpHundred.interactable = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold >= levelUpPrice;
    }

    /// <summary>
    /// Reloads the table data from CharacterManager through the record's table id, so SetImage
    /// shows the current hero, then refreshes text and images.
    /// </summary>
    public void OnChangedHeroProperty()
    {
        if (HeroID == 0)
            return;
        _characterTableData = Singleton.Normal<CharacterManager>.Instance.GetTableData(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(HeroID).TableId);
        int heroLevel = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(HeroID).CurrentLevel;
        heroLevel = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetLevelOfNormalBattlePartyMemberFromID(HeroID);
        SetText();
        SetImage();
    }

    /// <summary>
    /// Counts down in one-second steps and then ends the burst. A click re-arms the timer to 2
    /// mid-countdown: a click at 0s and another at 1.5s leave the timer at 1 at 2s and 0 at 3s, so
    /// the count resets at 3s.
    /// </summary>
    private IEnumerator ClickCountResetByTimer()
    {
        while (_clickResetTimer > 0.0f)
        {
            yield return new WaitForSeconds(1f);
            _clickResetTimer--;
        }
        _clickCount = 0;
    }

    /// <summary>
    /// Five one-second steps with no extension hide the advanced buttons through
    /// OnDeActivateUpgradeButtons.
    /// </summary>
    private IEnumerator AdvancedUpgradeButtonResetByTimer()
    {
        while (_advancedButtonResetTimer > 0.0f)
        {
            yield return new WaitForSeconds(1f);
            _advancedButtonResetTimer--;
        }
        OnDeActivateUpgradeButtons();
    }

    /// <summary>
    /// Each call starts a new countdown; every running countdown decrements the same timer field.
    /// </summary>
    public void OnActivateUpgradeButtons()
    {
        ButtonLevelUpTen.gameObject.SetActive(true);
        ButtonLevelUpHundred.gameObject.SetActive(true);
        _isAdvancedUpgradeButtonOn = true;
        _advancedButtonResetTimer = 5.0f;
        StartCoroutine(AdvancedUpgradeButtonResetByTimer());
    }

    /// <summary>
    /// StopAllCoroutines halts both countdowns and the stats loop together, then the click state
    /// returns to its initial values.
    /// </summary>
    public void OnDeActivateUpgradeButtons()
    {
        StopAllCoroutines();
        _clickResetTimer = 2.0f;
        _advancedButtonResetTimer = 5.0f;
        _clickCount = 0;
        _isAdvancedUpgradeButtonOn = false;
        ButtonLevelUpTen.gameObject.SetActive(false);
        ButtonLevelUpHundred.gameObject.SetActive(false);
    }
}
