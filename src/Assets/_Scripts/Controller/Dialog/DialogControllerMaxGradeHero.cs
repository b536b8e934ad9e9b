/*
 * Congratulation dialog for a hero that reached the maximum grade. Start lays out the grade star
 * items once, using the hero_max_grade constant. Build loads the hero's table row for its icon and
 * name and picks the soul stone group text from the hero's race. The confirm button only closes
 * the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerMaxGradeHero : DialogController
{
    [SerializeField]
    private Image _heroIconImage;

    [SerializeField]
    private Text _titleText;

    [SerializeField]
    private Text _celebrationText;

    [SerializeField]
    private Text _descriptionText;

    [SerializeField]
    private Text _confirmButtonText;


    [SerializeField]
    private GameObject _gradeStarPrefab;

    [SerializeField]
    private RectTransform _gradeStarPanel;

    public DialogDataMaxGradeHero Data
    {
        get;
        private set;
    }

    protected override void Start()
    {
        base.Start();

        // The star count comes from the hero_max_grade constant, not from the hero's data. The
        // per-item callback does no setup.
        int maxGrade = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>("hero_max_grade");
        UiHelper.GenerateListItemByActivating(_gradeStarPrefab, _gradeStarPanel, maxGrade, delegate (Image elem, int idx) { });
    }

    public override void Build(DialogData data)
    {
        // Data of another dialog type is ignored, and the previous content stays.
        if (data.Type != DialogType.MaxGradeHero)
        {
            return;
        }

        Data = data as DialogDataMaxGradeHero;

        var table = Singleton.Normal<CharacterManager>.Instance.GetTableData(Data.HeroMetadataID);
        _heroIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("{0}/{1}", "character_icon", table.CharacterIconResource));
        // Native size is applied first, so the ×3 scale works from the sprite's own pixels; for
        // example, 40×40 becomes 120×120.
        _heroIconImage.SetNativeSize();
        _heroIconImage.rectTransform.sizeDelta *= 3.0f;

        _titleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("max_grade_hero_title");
        _celebrationText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("max_grade_hero_celebration")
            , Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(table.Description.CharacterNameKey));

        string soulStoneGrupKey;
        // Any race other than human, elf or orc falls back to the furry soul stone group.
        switch (table.Profile.Race)
        {
            case AbilityDataBase.RACE.HUMAN:
                soulStoneGrupKey = "group_soul_stone_human";
                break;

            case AbilityDataBase.RACE.ELF:
                soulStoneGrupKey = "group_soul_stone_elf";
                break;

            case AbilityDataBase.RACE.ORC:
                soulStoneGrupKey = "group_soul_stone_orc";
                break;

            default:
                soulStoneGrupKey = "group_soul_stone_furry";
                break;
        }
        // The localized template receives the hero name as argument 0 and the soul stone group
        // name as argument 1.
        _descriptionText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("max_grade_hero_desc")
            , Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(table.Description.CharacterNameKey)
            , Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(soulStoneGrupKey));

        _confirmButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.confirmText);
    }

    public void OnClickButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.MaxGradeHero);
    }

    public override void OnClose()
    {
        base.OnClose();
    }
}
