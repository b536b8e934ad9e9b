using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CSVData;
using Boomlagoon.JSON;

/// <summary>
/// 내 정보 보기 팝업 로직
/// </summary>
public class DialogControllerMyInfo : DialogController
{
    /// <summary>
    /// Serialized UI references assigned in the inspector; Start fills the title texts and the
    /// coroutine started by Build fills the values.
    /// </summary>
    public Text Title;                       ///< 타이틀 텍스트
    public Text GeneralInfoTitle;            ///< 일반 정보
    public Text WealthInfoTitle;             ///< 재산 정보
    public Text HighestStageTitle;           ///< 최고 스테이지
    public Text AccureStageTitle;            ///< 누적 스테이지
    public Text RebirthCountTitle; ///< 누적 재획 횟수
    public Text HiredHeroTitle;   ///< 고용 영웅수 타이틀
    public Text HiredEvolveHeroTitle;       ///< 고용 진화 영웅수 타이틀
    public Text AccureGemStoneTitle;    ///< 누적 보석 개수 타이틀
    public Text AccureRuneStoneTitle;   ///< 누적 룬 스톤 개수 타이틀
    public Text AccureAncientCoinTitle; ///< 누적 고대 주화 개수 타이틀
    public Text AccureHonorCoinTitle;   ///< 누적 영예 주화 개수 타이틀
    public Text HighestStageValue;            ///< 최고 스테이지 밸류
    public Text AccureStageValue;             ///< 누적 스테이지 밸류
    public Text RebirthCountValue;  ///< 누적 재획 횟수 밸류
    public Text HiredHeroValue;   ///< 고용 영웅수 밸류
    public Text HiredEvolveHeroValue;        ///<  고용 진화 영웅수 밸류
    public Text AccureGemStoneValue;     ///< 누적 보석 개수 밸류
    public Text AccureRuneStoneValue;    ///< 누적 룬스톤 개수 밸류
    public Text AccureAncientCoinValue;  ///< 누적 고대 주화 개수 밸류
    public Text AccureHonorCoinValue;    ///< 누적 영예 주화 개수 밸류
    public Text StrongestHeroAndEquipment;   ///< 가장 강한 영웅과 장비
    public HeroSlot StrongestHeroSlot;       ///< 영웅 슬롯
    public InventorySlot invenSlot;     ///< 장비 슬롯
    public Text HeroName;  //< 영웅 이름
    public Text EquipName;   //< 장비 이름

    // 데이터리스트
    Dictionary<AchievementData.TYPE, double> achievementDatas; //< 업적 정보들


    PlayerData playerData;
    bool requeestWait;

    /// <summary>
    /// 초기화
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // Player data is cached once here. Build must not run before Start, or playerData is still
        // null when the request completes.
        playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
        achievementDatas = playerData.AchievementData;

        Title.text = "my_info_title".ToLocalized();
        GeneralInfoTitle.text = "my_info_general".ToLocalized();
        WealthInfoTitle.text = "my_info_wealth".ToLocalized();
        HighestStageTitle.text = "my_info_heighst_stage".ToLocalized();
        AccureStageTitle.text = "my_info_stack_stage".ToLocalized();
        RebirthCountTitle.text = "my_info_rebirth_count".ToLocalized();
        HiredHeroTitle.text = "my_info_hired_hero_count".ToLocalized();
        HiredEvolveHeroTitle.text = "my_info_evolve_hired_hero_count".ToLocalized();
        AccureRuneStoneTitle.text = "str_desc_accrue_rune_stone".ToLocalized();
        AccureAncientCoinTitle.text = "str_desc_accrue_ancient_coin".ToLocalized();
        AccureHonorCoinTitle.text = "str_desc_accrue_honor_coin".ToLocalized();
        StrongestHeroAndEquipment.text = "my_info_heighst_enchant_hero_and_equip".ToLocalized();
    }

    public override void Build(DialogData dialogData)
    {
        if (dialogData.Type != DialogType.MyInfo)
            return;

        StartCoroutine(ProcesesBuild());
    }

    /// <summary>
    /// 내부 UI 정보 업데이트 시작
    /// </summary>
    IEnumerator ProcesesBuild()
    {
        // Only GetAchievementDataSuccess clears this flag, so the values below are filled only
        // after a successful achievement list response. The loop waits one frame per pass.
        requeestWait = true;
        APIHelper.AcheivementList(GetAchievementDataSuccess);
        while (requeestWait)
            yield return null;

        // The achievement values must be refreshed before they are read, which is why this runs
        // after the wait rather than in Start.
        UpdateAchievementData(); // 업적 정보 업데이트

        UpdateBestHero();
        UpdateBestEquipment();
    }
    
    //업적 리스트를 받아옵니다.
    void GetAchievementDataSuccess(JSONObject json)
    {

        // This runs before the response is applied, and the flag is cleared only after both calls,
        // so the coroutine resumes on fully updated data.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SynchronizationAchievement(null, null, 0, 0);
        playerData.OnSuccessGetAcheivementList(json);
        requeestWait = false;
    }

    /// <summary>
    /// 업적 정보 업데이트
    /// </summary>
    void UpdateAchievementData()
    {

        // Each TYPE read here must be present in the dictionary, or the indexer throws. Counts use
        // plain ToString and currency totals use ToBigNum.
        HighestStageValue.text = achievementDatas[AchievementData.TYPE.STAGE_WORLD_1].ToString();
        RebirthCountValue.text = achievementDatas[AchievementData.TYPE.ACCRUE_REBIRTH].ToString();
        AccureRuneStoneValue.text = achievementDatas[AchievementData.TYPE.ACCRUE_RUNE_STONE].ToBigNum();
        AccureAncientCoinValue.text = achievementDatas[AchievementData.TYPE.ACCRUE_ANCIENT_COIN].ToBigNum();
        AccureHonorCoinValue.text = achievementDatas[AchievementData.TYPE.ACCRUE_HONOR_COIN].ToBigNum();
        AccureStageValue.text = playerData.AccrueStage.ToString();
        HiredHeroValue.text = playerData.GetHiredHeroIdArray().Length.ToString();
        // Counts hired heroes whose table entry has Evolve set. For example, five hired heroes
        // with two evolved entries shows "2".
        HiredEvolveHeroValue.text = Array.FindAll(playerData.GetHiredHeroMetadataIDList(), id =>
        {
            return Singleton.Normal<CharacterManager>.Instance.GetTableData(id).Evolve;
        }).Length.ToString();
    }
    
    /// <summary>
    /// 가장 강한 영웅 정보 업데이트
    /// </summary>
    void UpdateBestHero()
    {
        HirableHeroData hero = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetBestHeroData();
        HeroName.text = hero.TableData.Description.CharacterNameKey.ToLocalized();
        StrongestHeroSlot.DisplayHero(hero.Id);
    }

    /// <summary>
    /// 가장 강한 장비 정보 업데이트
    /// </summary>
    void UpdateBestEquipment()
    {
        //플레이어가 가진 장비 목록을 리스트에 저장합니다
        List<EquipmentData> equipments = new List<EquipmentData>();
        // Copies the inventory values so the selection below reads a plain list.
        foreach (KeyValuePair<int, EquipmentData> item in playerData.Inventory)
        {
            equipments.Add(item.Value);
        }

        //강화수치와 장비의 등급을 비교합니다.
        EquipmentData bestEquipmentData = null;
        // Grade decides first and enchant level breaks ties. For example, grade 4 +0 beats grade 3
        // +9. On a full tie the item met earlier in inventory order is kept.
        foreach (EquipmentData item in equipments)
        {

            if (bestEquipmentData == null)
            {
                bestEquipmentData = item;
            }
            else
            {
                int grade = bestEquipmentData.tableData.Grade;
                int newGrade = item.tableData.Grade;

                if (grade < newGrade)
                {
                    bestEquipmentData = item;
                }
                else if (grade == newGrade)
                {
                    int enchantLevel = bestEquipmentData.EnchantLevel;
                    int newEnchantLevel = item.EnchantLevel;

                    if (enchantLevel < newEnchantLevel)
                    {
                        bestEquipmentData = item;
                    }
                }
            }

        }
        //가장 높은 평가의 데이터를 텍스트에 나타냅니다.
        if (bestEquipmentData == null)
            return;
        EquipName.text = bestEquipmentData.tableData.Name.ToLocalized();
        invenSlot.Equipment = bestEquipmentData;
        invenSlot.initialize();
    }

    //다이얼로그 닫기
    public void OnClickCloseBtn()
    {
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.MyInfo);
    }
}
