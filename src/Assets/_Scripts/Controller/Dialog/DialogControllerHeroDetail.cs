/*
 * Hero detail dialog with four tabs (statistics, skill, equipment, talent), switched by toggles.
 * Awake pairs each tab toggle with its image controller by index. Build runs once per data object:
 * it sets which toggles are usable, initializes the shared child view and every tab, then shows
 * the tab stored in the data. SetUi activates one tab and redraws all toggle images, writing the
 * chosen state back into the data object. Closing deactivates all tabs, and a ChangeTab
 * notification closes the dialog while it is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerHeroDetail : DialogController
{
    [SerializeField]
    private Toggle HeroStatisticsToggle;

    [SerializeField]
    private Toggle HeroSkillToggle;

    [SerializeField]
    private Toggle HeroEquipToggle;

    [SerializeField]
    private Toggle HeroTalentToggle;

    public HeroDetailChild _heroDetailChild;
    /// <summary>
    /// Tabs are indexed by DISPLAY_STATE value, so the array order must be statistics, skill,
    /// equipments, talent.
    /// </summary>
    public HeroDetailTabBase[] _detailTabList;

    [SerializeField]
    private Text ShowSkillInfoButtonText;

    [SerializeField]
    private Text ShowEquipmentInfoButtonText;

    [SerializeField]
    private Text ShowHeroDetailInfoButtonText;

    [SerializeField]
    private Text ShowTalentInfoButtonToggle;

    private DialogDataHeroDetail _data;
    private Toggle[] heroToggles;
    private UIToggleImageController[] heroToggleImageControllers;
    public DialogDataHeroDetail.DISPLAY_STATE _currentState;

    //avoid double initialize 
    private bool isInitialize = false;

    protected override void Awake()
    {
        base.Awake();

        // Enum names minus NONE: five names give four toggles, and the four assignments below
        // assume exactly this count.
        int toggleCount = System.Enum.GetNames(typeof(DialogDataHeroDetail.DISPLAY_STATE)).Length - 1;

        heroToggles = new Toggle[toggleCount];
        heroToggles[0] = HeroStatisticsToggle;
        heroToggles[1] = HeroSkillToggle;
        heroToggles[2] = HeroEquipToggle;
        heroToggles[3] = HeroTalentToggle;

        heroToggleImageControllers = new UIToggleImageController[toggleCount];

        for (int i = 0; i < toggleCount; i++)
        {
            // Each tab toggle must carry a UIToggleImageController, read once here for SetUi's
            // redraws.
            heroToggleImageControllers[i] = heroToggles[i].GetComponent<UIToggleImageController>();
        }
    }

    protected override void Start()
    {
        base.Start();

        ShowSkillInfoButtonText.text = LanguageManagerExtension.ToLocalized("show_skill_info_btn");
        ShowHeroDetailInfoButtonText.text = LanguageManagerExtension.ToLocalized("show_detail_info_btn");
        ShowEquipmentInfoButtonText.text = LanguageManagerExtension.ToLocalized("show_equipment_info_btn");
        ShowTalentInfoButtonToggle.text = LanguageManagerExtension.ToLocalized("talent_info_btn");
    }

    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.HeroDetail) return;

        _data = data as DialogDataHeroDetail;

        // The flag lives on the data object, so a second Build with the same data does nothing.
        // Rebuilding needs a new data object.
        if (_data.initalized == false) _data.initalized = true;
        else return;

        HeroTalentToggle.gameObject.SetActive(Singleton.MonoBehaviour<Config>.Instance.Talent);
        // The equipment and talent tabs are usable when there is no hero data or the hero is
        // hired. Talent also needs at least one accrued rebirth unless all content is unlocked.
        var interactable = (_data.HeroData == null || _data.HeroData.IsHired);
        HeroEquipToggle.interactable = interactable;
        HeroTalentToggle.interactable = interactable && (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH] > 0
            || Singleton.MonoBehaviour<Config>.Instance.UnlockAllContent);

        _heroDetailChild.Init(_data.HeroData, _data.DisplayCalledSource);

        foreach (var tab in _detailTabList)
        {
            tab.Init(_data);
        }

        // Runs before isInitialize turns true, so SetUi's same-state shortcut cannot skip this
        // first draw.
        SetUi(_data.state, _data.HeroData);

        if(isInitialize == false)
        {
            // ChangeTab notifications go to OnClickCloseDialog, which ignores them unless this
            // dialog is active.
            Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.ChangeTab, OnClickCloseDialog);
            isInitialize = true;
        }
    }



    private void SetUi(DialogDataHeroDetail.DISPLAY_STATE value, HirableHeroData hirableData)
    {
        // Once initialized, choosing the tab already shown does nothing.
        if (isInitialize == true && _data.state == value) return;

        _data.state = value;
        var tabType = _data.state;

        // NONE is stored in the data, but every tab is left as it is.
        if (value == DialogDataHeroDetail.DISPLAY_STATE.NONE) return;

        for (int i = 0; i < _detailTabList.Length; i++)
        {
            // For example, SKILL (1) activates tab 1 and draws toggle 1 as on, with all others
            // off. _detailTabList must not be longer than the four toggles.
            var targetTabType = ((DialogDataHeroDetail.DISPLAY_STATE)i);
            var isOn = (targetTabType == tabType);
            _detailTabList[i].Active(isOn, hirableData);
            heroToggleImageControllers[i].RedrawSpriteForce(isOn, heroToggles[i]);
        }
    }

    public override void OnClose()
    {
        base.OnClose();

        for (int i=0; i <_detailTabList.Length; i++)
        {
            // Clearing isInitialize afterwards lets the next Build's SetUi draw even when the
            // state is unchanged.
            _detailTabList[i].Active(false, _data.HeroData);
        }

        isInitialize = false;
    }

    #region Toggle Callbacks

    public void OnClickStatisticsTab(Toggle toggleClicked)
    {
        // Event가 Toggle한번 당 2번 발생하는데 OFF 된쪽은 무시
        if (toggleClicked.isOn == false)
        {
            return;
        }

        UISoundController.Play(UISoundType.Tab);

        SetUi(DialogDataHeroDetail.DISPLAY_STATE.STATISTICS, _data.HeroData);
    }

    public void OnClickSkillTab(Toggle toggleClicked)
    {
        // Event가 Toggle한번 당 2번 발생하는데 OFF 된쪽은 무시
        if (toggleClicked.isOn == false)
        {
            return;
        }

        UISoundController.Play(UISoundType.Tab);

        SetUi(DialogDataHeroDetail.DISPLAY_STATE.SKILL, _data.HeroData);
    }

    public void OnClickEquipmentTab(Toggle toggleClicked)
    {
        // Event가 Toggle한번 당 2번 발생하는데 OFF 된쪽은 무시
        if (toggleClicked.isOn == false)
        {
            return;
        }

        UISoundController.Play(UISoundType.Tab);

        SetUi(DialogDataHeroDetail.DISPLAY_STATE.EQUIPMENTS, _data.HeroData);
    }

    public void OnClickTalentTab(Toggle toggleClicked)
    {
        // Event가 Toggle한번 당 2번 발생하는데 OFF 된쪽은 무시
        if (toggleClicked.isOn == false)
        {
            return;
        }

        UISoundController.Play(UISoundType.Tab);

        SetUi(DialogDataHeroDetail.DISPLAY_STATE.TALENT, _data.HeroData);
    }

    #endregion

    public void OnClickCloseDialog()
    {
        // Guards the ChangeTab path, which fires whether or not this dialog is showing.
        if (Singleton.Normal<DialogManager>.Instance.CheckDialogTypeActive(DialogType.HeroDetail) == false)
        {
            return;
        }
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.HeroDetail);
    }
}
