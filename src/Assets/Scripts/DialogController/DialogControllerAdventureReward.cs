/*
 * Shows the outcome of an adventure. The completion flag in the dialog data's JSON decides the
 * path. On success, the main and final reward blocks are turned into reward arrays through
 * MainGameManager.GetReward, and the first entry of each fills slot 0 or slot 1. On failure, the
 * first fail reward goes into slot 0. Each path then reports the result to PlayerData once. The
 * _isDialogOn flag makes Build do nothing until OnClose clears it. ResetImageForEachTypes lays out
 * one icon and writes the shared name, count, grade and frame widgets for that reward's type.
 */
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using System;

public class DialogControllerAdventureReward : DialogController
{
    public Text SuccessText;
    public Text RewardText;
    public Text AdditionalRewardText;
    public Text Title;
    public Text Confirm;
    public Text RewardName;
    public Text CountText;
    public Text PropertyText;

    /// <summary>
    /// Slot roots, indexed the same as IconImage: index 0 holds the main (or fail) reward and index
    /// 1 the final reward.
    /// </summary>
    public GameObject[] Rewards;
    public Image[] IconImage;
    public Image BackGround;
    public Image ProPertyImg;
    public Image FrameImg;

    /// <summary>
    /// Sprites placed into ProPertyImg: GradeImage for heroes and equipment, SoulStoneImage for
    /// hero soul stones.
    /// </summary>
    public Sprite GradeImage;
    public Sprite SoulStoneImage;

    private DialogDataAdventureReward Data { get; set; }

    /// <summary>
    /// Set by the first accepted Build and cleared in OnClose, so a second Build while the dialog
    /// is open changes nothing and does not report the adventure result again.
    /// </summary>
    public bool _isDialogOn;

    public override void Build(DialogData data)
    {
        // Any other DialogData subtype is logged as an error and ignored, leaving the dialog's
        // widgets as they were.
        if (!(data is DialogDataAdventureReward))
        {
            Debug.LogError("Invalid dialog data!");
            return;
        }

        if (!_isDialogOn)
        {
            _isDialogOn = true;
            Data = data as DialogDataAdventureReward;

            if (Data.json.GetBoolean("complete"))
            {
                SuccessText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_success_reward_text", string.Empty);
                // These start empty so that a missing key or a null GetReward result leaves the
                // matching slot hidden rather than failing.
                RewardStruct[] mainRewards = new RewardStruct[0];
                RewardStruct[] additionalReward = new RewardStruct[0];
                RewardStruct[] finalReward = new RewardStruct[0];
                if (Data.json.ContainsKey("main_reward"))
                {
                    var result = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(Data.json["main_reward"].Obj);
                    if (result != null)
                    {
                        mainRewards = result.ToArray();
                    }
                }
                if (Data.json.ContainsKey("final_reward"))
                {
                    var result = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(Data.json["final_reward"].Obj);
                    if (result != null)
                    {
                        finalReward = result.ToArray();
                    }
                }

                // Only the first reward of each array is drawn. Slot 0 is drawn before slot 1, and
                // both calls write the same shared RewardName, CountText, PropertyText and
                // FrameImg, so when both slots are active those labels end up describing the final
                // reward.
                if (mainRewards.Length > 0)
                {
                    ResetImageForEachTypes(mainRewards[0], IconImage[0]);
                    Rewards[0].SetActive(true);
                }
                else
                {
                    Rewards[0].SetActive(false);
                }
                if (finalReward.Length > 0)
                {
                    ResetImageForEachTypes(finalReward[0], IconImage[1]);
                    Rewards[1].SetActive(true);
                }
                else
                {
                    Rewards[1].SetActive(false);
                }
                RewardText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("main_reward", string.Empty);
                AdditionalRewardText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("additional_reward", string.Empty);
                // The caption becomes fully transparent (alpha 0) rather than being emptied, so
                // its text and layout stay in place but nothing shows.
                if (additionalReward.Length == 0 && finalReward.Length == 0)
                {
                    AdditionalRewardText.color = new Color(0, 0, 0, 0);
                }
                // The success report runs only on this path and, because of the _isDialogOn guard,
                // once per opening of the dialog.
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AdventureSuccessed();
            }
            else
            {
                SuccessText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_fail_reward_text", string.Empty);
                RewardText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("main_reward", string.Empty);
                // This path reads "fail_reward" directly and indexes element 0, so the JSON must
                // hold that key with at least one reward, or this line throws.
                RewardStruct[] failReward = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(Data.json["fail_reward"].Obj).ToArray();
                for (int i = 0; i < Rewards.Length; i++)
                {
                    ResetImageForEachTypes(failReward[0], IconImage[0]);
                    Rewards[0].SetActive(true);
                }
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AdventureFailed();
            }
            // The title comes from the name supplied with the dialog data, not from a language
            // key.
            Title.text = Data.name;
            Confirm.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.confirmText, string.Empty);
        }
    }

    /// <summary>
    /// Clearing the flag after the base close lets the next Build redraw the dialog and report a
    /// new result.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        _isDialogOn = false;
    }

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.AdventureReward);
    }

    public void OnFailed(JSONObject json)
    {

    }

    /// <summary>
    /// Draws one reward into targetImage and fills the shared labels according to the reward's
    /// type. Layout is first reset to a centred anchor and pivot, so leftovers from an earlier
    /// bottom-anchored hero icon do not carry over into this reward.
    /// </summary>
    public void ResetImageForEachTypes(RewardStruct rewardInfo, Image targetImage)
    {
        targetImage.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        targetImage.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        targetImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);

        targetImage.rectTransform.anchoredPosition = Vector2.zero;
        // The 108x108 size holds only until SetNativeSize below, which resizes the image to the
        // sprite's own pixel size when a sprite is set.
        targetImage.rectTransform.sizeDelta = new Vector2(108, 108);
        targetImage.sprite = rewardInfo.GetRewardIconSprite();
        targetImage.SetNativeSize();

        // Rank 1 is the default frame; only the EQUIPMENTS case replaces it with a grade-based
        // frame.
        FrameImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite("item_rank/item_rank1");

        // Types not listed, and the default branch, leave every label as the previous call left
        // it.
        switch (rewardInfo.Type)
        {
            case RewardStruct.RewardType.GROUP_SOUL_STONE:
                ProPertyImg.gameObject.SetActive(false);
                // Value is truncated to an int before display, so 12.7 shows as "12".
                CountText.text = ((int)rewardInfo.Value).ToString();

                // Identifier is cast to the race enum; a race with no case here leaves RewardName
                // and PropertyText unchanged.
                switch ((AbilityDataBase.RACE)rewardInfo.Identifier)
                {
                    case AbilityDataBase.RACE.HUMAN:
                        RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("group_soul_stone_human", string.Empty); ;
                        PropertyText.text = string.Empty;
                        break;
                    case AbilityDataBase.RACE.ELF:
                        RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("group_soul_stone_elf", string.Empty);
                        PropertyText.text = string.Empty;
                        break;
                    case AbilityDataBase.RACE.ORC:
                        RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("group_soul_stone_orc", string.Empty);
                        PropertyText.text = string.Empty;
                        break;
                    case AbilityDataBase.RACE.FURRY:
                        RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("group_soul_stone_furry", string.Empty);
                        PropertyText.text = string.Empty;
                        break;
                    default:
                        break;
                }
                break;
            case RewardStruct.RewardType.HERO:
                // Anchoring and pivoting at bottom-centre makes the character sprite stand on the
                // slot's lower edge and grow upward.
                targetImage.rectTransform.anchorMax = new Vector2(0.5f, 0);
                targetImage.rectTransform.anchorMin = new Vector2(0.5f, 0);
                targetImage.rectTransform.pivot = new Vector2(0.5f, 0);
                targetImage.rectTransform.anchoredPosition = new Vector2(0f, 0f);
                targetImage.SetNativeSize();
                // The native size is tripled, so a 40x60 sprite is drawn at 120x180.
                targetImage.rectTransform.sizeDelta = targetImage.rectTransform.sizeDelta * 3;
                CountText.text = string.Empty;
                ProPertyImg.gameObject.SetActive(true);
                int characterId = (int)rewardInfo.Identifier;
                CharacterTableData characterData = Singleton.Normal<CharacterManager>.Instance.GetTableData(characterId);
                ProPertyImg.sprite = GradeImage;
                // The grade number comes from the character table entry looked up by the reward's
                // Identifier.
                PropertyText.text = characterData.Grade.ToString();
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(characterData.Description.CharacterNameKey, string.Empty);
                break;
            case RewardStruct.RewardType.HERO_SOUL_STONE:
                targetImage.rectTransform.anchorMax = new Vector2(0.5f, 0);
                targetImage.rectTransform.anchorMin = new Vector2(0.5f, 0);
                targetImage.rectTransform.pivot = new Vector2(0.5f, 0);
                targetImage.rectTransform.anchoredPosition = new Vector2(0f, 0f);
                targetImage.SetNativeSize();
                targetImage.rectTransform.sizeDelta = targetImage.rectTransform.sizeDelta * 3;
                CountText.text = ((int)rewardInfo.Value).ToString();
                ProPertyImg.gameObject.SetActive(true);
                int slotId = (int)rewardInfo.Identifier;
                CharacterTableData slotData = Singleton.Normal<CharacterManager>.Instance.GetTableData(slotId);
                ProPertyImg.sprite = SoulStoneImage;
                PropertyText.text = string.Empty;
                // The name key joins "soul_stone" and the character's category with an underscore,
                // so category "A" gives the key "soul_stone_A".
                string title = string.Format("{0}_{1}", "soul_stone", slotData.CharacterCategory);
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(title, string.Empty);
                break;
            // Unlike the hero cases, equipment keeps the centred anchor and its earlier anchored
            // position, only resizing to the sprite.
            case RewardStruct.RewardType.EQUIPMENTS:
                targetImage.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                targetImage.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                targetImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                targetImage.SetNativeSize();
                CountText.text = string.Empty;
                int itemID = (int)rewardInfo.Identifier;
                CSVData.EquipmentData equipmentData = Singleton.Normal<CSVData>.Instance.GetEquipmentDataById(itemID);
                ProPertyImg.gameObject.SetActive(true);
                ProPertyImg.sprite = GradeImage;
                PropertyText.text = equipmentData.Grade.ToString();
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(equipmentData.Name, string.Empty);
                // The frame follows the equipment grade, so grade 3 loads "item_rank/item_rank3".
                FrameImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("item_rank/item_rank{0}", equipmentData.Grade));
                break;
            // The plain currency and ticket cases below share one pattern: a truncated count, a
            // fixed name key, and the grade icon and text hidden.
            case RewardStruct.RewardType.HONOR_COIN:
                CountText.text = ((int)rewardInfo.Value).ToString();
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("honor_coin", string.Empty);
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                break;
            case RewardStruct.RewardType.RUNE_STONE:
                CountText.text = ((int)rewardInfo.Value).ToString();
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("rune_stone", string.Empty);
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                break;
            case RewardStruct.RewardType.ANCIENT_COIN:
                CountText.text = ((int)rewardInfo.Value).ToString();
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("ancient_coin", string.Empty);
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                break;
            case RewardStruct.RewardType.DUNGEON_TICKET:
                CountText.text = ((int)rewardInfo.Value).ToString();
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("dungeon_ticket", string.Empty);
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                break;
            case RewardStruct.RewardType.LEAGUE_TICKET:
                CountText.text = ((int)rewardInfo.Value).ToString();
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("league_ticket", string.Empty);
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                break;
            case RewardStruct.RewardType.GEM:
                CountText.text = ((int)rewardInfo.Value).ToString();
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("gem", string.Empty);
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                break;
            case RewardStruct.RewardType.GOLD:
                // Value is multiplied by the current per-minute gold income, so it works as a
                // number of minutes. At 500 gold per minute, a value of 10 shows 5000, formatted
                // by BigNumberToString.
                double calculatedGold = Calculator.EarnGoldPerMinute() * (float)rewardInfo.Value;
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("gold", string.Empty);
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                CountText.text = StringUtil.BigNumberToString(calculatedGold);
                break;
            case RewardStruct.RewardType.CONSUMABLES:
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                // Consumables are looked up by an int ID taken from Identifier.
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Singleton.Normal<CSVData>.Instance.GetConsumableDataByID((int)rewardInfo.Identifier).Name, string.Empty);
                CountText.text = ((int)rewardInfo.Value).ToString();
                break;
            case RewardStruct.RewardType.MATERIALS:
                ProPertyImg.gameObject.SetActive(false);
                PropertyText.text = string.Empty;
                // Materials are looked up by a string ID, so for this type Identifier must hold a
                // string, or the cast throws.
                RewardName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Singleton.Normal<CSVData>.Instance.GetMaterialDataByID((string)rewardInfo.Identifier).Name, string.Empty);
                CountText.text = ((int)rewardInfo.Value).ToString();
                break;
            default:
                break;
        }
    }
}
