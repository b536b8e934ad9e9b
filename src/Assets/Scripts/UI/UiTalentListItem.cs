/*
 * Renders one talent row for a hero from a UiTalentListItemData, choosing a layout by ItemMode.
 * ACTIVATED shows the selected talent with its level and an upgrade button. ADD shows an empty
 * slot whose frame opens a talent-add dialog. LOCKED shows the enhancement threshold with both
 * buttons disabled or hidden. The upgrade button opens a currency confirmation whose yes handler
 * calls the server, then writes the returned talent and currency into PlayerData and the hero. The
 * ribbon's colour marks the mode and its fill shows level progress.
 */
using Boomlagoon.JSON;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiTalentListItem : MonoBehaviour
{
    [SerializeField] Button _frameButton;
    [SerializeField] Image _talentImage;
    [SerializeField] Text _title;
    [SerializeField] Text _desc;
    [SerializeField] Text _talentLv;
    [SerializeField] Text _specialDesc;
    [SerializeField] Button _upgradeButton;
    [SerializeField] Text _upgradeButtonText;
    [SerializeField] Text _costValue;
    [SerializeField] Image _costType;
    [SerializeField] Image _stateRibbon;

    [SerializeField] Sprite locker;
    [SerializeField] Sprite selector;
    [SerializeField] Sprite pixBlank;

    /// <summary>
    /// LOCKED rows use closedColor, ADD rows selectableColor and ACTIVATED rows openColor.
    /// </summary>
    Color closedColor = new Color(0.7176f,0.2863f,0.2f);
    Color selectableColor = new Color(0.7176f,0.5372f,0.2f);
    Color openColor = new Color(0.5078f,0.7176f,0.2f);

    /// <summary>
    /// Enabled only when PlayerData.CheckCurrency reports enough of that currency for value.
    /// </summary>
    void UpdateButtonActivity(COST_TYPE type, double value)
    {
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CheckCurrency(type, value) == true)
        {
            this._upgradeButton.interactable = true;
        }
        else
        {
            this._upgradeButton.interactable = false;
        }
    }

    /// <summary>
    /// Each case overwrites texts, sprite and ribbon, so a reused row can change mode; NONE matches
    /// no case and leaves the row unchanged.
    /// </summary>
    internal void Init(UiTalentListItemData data)
    {
        switch (data.ItemMode)
        {

            case UiTalentListItemData.MODE.ACTIVATED:
                // ACTIVATED is chosen only when a selected talent exists in the group, so this is
                // non-null here.
                var activatedTalent = data.CurrentSelectedTalent;
                var talentTable = activatedTalent.TableData;

                this._title.text = talentTable.StrTitle.ToLocalized("[텔런트이름]");
                // The localized description is a format string filled with the set from
                // GetTalentDetailStringSet(0).
                this._desc.text = string.Format(
                    talentTable.StrDescription.ToLocalized("[텔런트설명]"), activatedTalent.GetTalentDetailStringSet(0));

                this._talentImage.sprite =
                    Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("icon_talent/{0}", talentTable.IconResource));

                this._talentLv.text = activatedTalent.GetLevelString();
                this._specialDesc.text = string.Empty;

                this._frameButton.interactable = true;
                this._frameButton.onClick.RemoveAllListeners();
                // Looks up the hero by table id in PlayerData at click time and passes the whole
                // threshold group so the dialog can offer swaps.
                this._frameButton.onClick.AddListener(() =>
                {
                    DialogDataTalentChange dialog = new DialogDataTalentChange(
                        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByTableID(data.HirableData.TableId),
                        activatedTalent,
                        data.TalentDatasInCurrentEnchant);
                    Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
                });

                // At max level the ribbon is full, the cost is blanked and the button stays
                // visible but disabled with the max-level label.
                if (activatedTalent.Level >= activatedTalent.TableData.MaxLevel)
                {
                    this._stateRibbon.color = openColor;
                    this._stateRibbon.fillAmount = 1f;

                    this._costType.sprite = this.pixBlank;
                    this._costValue.text = string.Empty;

                    this._upgradeButton.interactable = false;
                    this._upgradeButtonText.text = "artifact_max_level".ToLocalized(string.Empty);
                    this._upgradeButton.onClick.RemoveAllListeners();
                    this._upgradeButton.gameObject.SetActive(true);
                }
                else
                {
                    this._stateRibbon.color = openColor;
                    // Float division gives progress, e.g. level 3 of max 10 gives 0.3.
                    this._stateRibbon.fillAmount = (float)activatedTalent.Level / (float)activatedTalent.TableData.MaxLevel;

                    this._costType.sprite = activatedTalent.GetCostType().ToIcon();
                    this._costValue.text = TalentData.GetFormalOpenCostBigNum(activatedTalent.GetTalentEnchantCost(), activatedTalent.GetCostType());
                    // Reflects currency at Init time; the enchant success handler refreshes it
                    // with the next cost.
                    this.UpdateButtonActivity(activatedTalent.GetCostType(), activatedTalent.GetTalentEnchantCost());

                    this._upgradeButtonText.text = "artifact_levelup".ToLocalized("[레벨업]");
                    this._upgradeButton.onClick.RemoveAllListeners();

                    this._upgradeButton.onClick.AddListener(() =>
                    {
                        var heroData = data.HirableData;
                        var dialog = this.GetLevelUpConfirmDialog(heroData, activatedTalent);
                        Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
                    });

                    this._upgradeButton.gameObject.SetActive(true);
                }
                break;
            case UiTalentListItemData.MODE.ADD:

                this._title.text = string.Empty;
                this._desc.text = string.Empty;
                this._talentImage.sprite = this.selector;
                this._talentLv.text = string.Empty;
                // Only this text is shown; title, description and level are cleared.
                this._specialDesc.text = "talent_add_available".ToLocalized("특성 추가 가능");

                this._stateRibbon.color = selectableColor;
                this._stateRibbon.fillAmount = 1f;

                this._frameButton.interactable = true;
                this._frameButton.onClick.RemoveAllListeners();
                this._frameButton.onClick.AddListener(() =>
                {
                    DialogDataTalentAdd dialog = new DialogDataTalentAdd(data.HirableData, data.TalentDatasInCurrentEnchant);
                    Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);
                });
                this._upgradeButton.gameObject.SetActive(false);
                break;
            case UiTalentListItemData.MODE.LOCKED:

                this._title.text = string.Empty;
                this._desc.text = string.Empty;
                this._talentImage.sprite = this.locker;
                this._talentLv.text = string.Empty;
                // The threshold is inserted into the localized text, e.g. threshold 5 fills {0}
                // with 5.
                this._specialDesc.text = string.Format("talent_add_threshold".ToLocalized("영웅 강화도가 {0}이 넘으면 열립니다."), data.CurrentThreshold);

                this._stateRibbon.color = closedColor;
                this._stateRibbon.fillAmount = 1f;

                // Only made non-interactable; earlier frame listeners stay attached but cannot
                // fire.
                this._frameButton.interactable = false;
                this._upgradeButton.gameObject.SetActive(false);
                break;

        }
    }

    /// <summary>
    /// Builds the level-up confirmation with the talent's current cost type and amount; the failure
    /// and cancel handlers do nothing.
    /// </summary>
    DialogDataConfirmCost GetLevelUpConfirmDialog(HirableHeroData heroData, TalentData data)
    {
        return new DialogDataConfirmCost(
                            "talent_levelup_title".ToLocalized("[특성강화]"),
                            string.Format("talent_levelup_query".ToLocalized("[해당 비용을 지불하고 특성을 강화합니다.]"), data.TableData.StrTitle.ToLocalized(string.Empty)),
                            data.GetCostType(),
                            data.GetTalentEnchantCost(),
                            () =>
                            {
                                var dialog = new DialogDataInGameLoading();

                                // Sends the hero id and talent id to the server; on success the
                                // JSON is parsed into a fresh TalentData.
                                APIHelper.EnchantTalent(heroData.Id, data.Id, (json) =>
                                {
                                    var talent = new TalentData(json, true);
                                    // Currency is updated from the same response before the talent
                                    // is overwritten.
                                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.UpdateCostWithServer(json);
                                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OverwriteTalent(talent);

                                    // Uses the new talent's cost, so the button reflects whether
                                    // the next level is affordable.
                                    this.UpdateButtonActivity(talent.GetCostType(), talent.GetTalentEnchantCost());

                                    // 특성레벨 정보 캐릭터 데이터에게 전송
                                    heroData.SetTalent();


                                    // Finalization
                                    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LevelUpTalent();
                                },
                                (json) =>
                                {
                                    // 실패 프로세스
                                });
                            },
                            () =>
                            {
                                // 취소 프로세스
                            });
    }
}
