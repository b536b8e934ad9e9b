/*
 * Shows the account-linking choice side by side: the local player's account in one column and a
 * linked account described by server JSON in the other. Build fills the localized labels and each
 * side's accrued rune stone total. SetCurrentAccountInfo then picks the local best hero and
 * equipment, while SetTargetAccountInfo reads the other account's picks straight from the JSON.
 * Either select button first pushes a confirmation dialog, and the matching action stored in
 * DialogDataSelectAccount runs only from that dialog's confirm callback. The cancel button pops
 * this dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class DialogControllerSelectAccount : DialogController 
{
	public Text TitleText;
    public Text DescriptionText;

    public Text CurrentAccountNickname;
    public Text CurrentAccrueRunestoneTitle;
    public Text CurrentAccrueRunestoneAmount;
    public Text CurrentBestHeroAndEquipText;
    public Text CurrentSelectButtonText;

    public Text TargetAccountNickname;
    public Text TargetAccureRunestoneTitle;
    public Text TargetAccrueRunestoneAmount;
    public Text TargetBestHeroAndEquipText;
    public Text TargetSelectButtonText;

    public Text CancleButtonText;

    public DisplayHeroOrEquipment CurrentHero;
    public DisplayHeroOrEquipment CurrentEquip;

    public DisplayHeroOrEquipment TargetHero;
    public DisplayHeroOrEquipment TargetEquip;

    /// <summary>
    /// Set by Build, and read again by SetTargetAccountInfo and by both confirm callbacks.
    /// </summary>
    public DialogDataSelectAccount Data
    {
        get;
        private set;
    }

	public override void Build(DialogData data)
	{
        // For other dialog types Build returns here and does nothing, so Data keeps its previous
        // value.
        if (data.Type != DialogType.SelectAccount)
            return;

        Data = data as DialogDataSelectAccount;
        TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("account_linkage_title");
        DescriptionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("select_account_linkage_desc");

        CurrentSelectButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_current_account");
        TargetSelectButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_target_account");
        CancleButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("cancel");

        // Chained assignment writes one localized title into both columns.
        CurrentAccrueRunestoneTitle.text = TargetAccureRunestoneTitle.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_desc_accrue_rune_stone");
        CurrentBestHeroAndEquipText.text = TargetBestHeroAndEquipText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("account_heighst_enchant_hero_and_equip");

        // The local total comes from the achievement entry for accrued rune stones, and the linked
        // total from the JSON key accrue_rune_stone. Both are formatted with BigNumberToString.
        CurrentAccrueRunestoneAmount.text = StringUtil.BigNumberToString(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData[CSVData.AchievementData.TYPE.ACCRUE_RUNE_STONE]);
        TargetAccrueRunestoneAmount.text = StringUtil.BigNumberToString(Data.UserDataJson["accrue_rune_stone"].Number);

        // SetTargetAccountInfo reads Data.UserDataJson, so it relies on the Data assignment above.
        SetCurrentAccountInfo();
        SetTargetAccountInfo();
	}

	public override void OnClose()
	{
		base.OnClose();
	}

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialogOnce(DialogType.SelectAccount);
    }

    public void OnClickSelectCurrentAccount()
    {
        UISoundController.Play(UISoundType.Button);
        // Clicking does not switch accounts: the stored current-account action runs only inside
        // the confirmation dialog's callback.
        var dialogData = new DialogDataConfirm(string.Empty,
                                              Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("select_current_account_data"),
                                                () =>
                                                {
                                                    Data.OnClickSelectCurrentAcount();
                                                });
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }

    public void OnClickSelectChosenAcount()
    {
        UISoundController.Play(UISoundType.Button);
        // Same deferral as the current-account button, with the chosen-account action and its own
        // prompt text.
        var dialogData = new DialogDataConfirm(string.Empty,
                                              Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("select_linked_account_data"),
                                                () =>
                                                {
                                                    Data.OnClickSelectChosenAcount();

                                                });
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }

    /// <summary>
    /// Fills the left column from local PlayerData: the nickname or a localized placeholder, the
    /// best hired hero and the best inventory equipment.
    /// </summary>
    public void SetCurrentAccountInfo()
    {
        var heroArray = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHeroIdArray();

        int enchantLevel = 0;
        int targetIndex = 0;
        int templevel = 0;

        // A null or empty nickname shows the localized user_nickname_not_exist text. The right
        // column uses the same rule for the JSON nickname.
        if (!string.IsNullOrEmpty(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerNickName))
            CurrentAccountNickname.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerNickName;
        else
            CurrentAccountNickname.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("user_nickname_not_exist");

        // A higher enchant level always takes the pick. On an equal level, the pick switches when
        // the table grade exceeds templevel, which only records grades met in that equal-level
        // branch. Example with enchant/grade pairs 3/2, 5/1, 5/4: index 0 wins at level 3, index 1
        // wins at level 5, and index 2 wins because grade 4 is greater than templevel 0, so the
        // result is index 2.
        for (int i = 0; i < heroArray.Length; i++ )
        {
            var data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroArray[i]);

            if (data.EnchantLevel > enchantLevel)
            {
                targetIndex = i;
                enchantLevel = data.EnchantLevel;
                continue;
            }
            else if (data.EnchantLevel == enchantLevel)
            {
                var tableData = Singleton.Normal<CharacterManager>.Instance.GetTableData(data.TableId);

                if (templevel < tableData.Grade)
                {
                    templevel = tableData.Grade;
                    targetIndex = i;
                    continue;
                }
            }
        }

        // The winner is looked up again for its table id and enchant level. Its icon path is
        // character_icon/ followed by the table's icon resource name.
        int tableId = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroArray[targetIndex]).TableId;
        int enchantLevelTmp = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroArray[targetIndex]).EnchantLevel;
        var tableDatas = Singleton.Normal<CharacterManager>.Instance.GetTableData(tableId);
        string HeroPath = string.Format("{0}/{1}", "character_icon", tableDatas.CharacterIconResource);

        CurrentHero.SetAppearenceForHeroData(
                                             Singleton.Normal<ResourceManager>.Instance.LoadSprite(HeroPath),
                                             enchantLevelTmp,
                                             tableDatas.Grade

                                             );
        // Copies the inventory's values into an array so the selection loop can compare entries by
        // index.
        var EquipmentArrays = new EquipmentData[Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Inventory.Count];
        int index = 0;

        foreach (var tableData in Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Inventory)
        {
            EquipmentArrays[index] = tableData.Value;
            ++index;
        }

        // enchantLevel is reused below to hold the best equipment grade.
        enchantLevel = 0;
        targetIndex = 0;

        // Equipment uses the reverse order: the highest table grade wins, and on an equal grade a
        // higher enchant level than the current pick wins. Example with grade/enchant pairs 2/1,
        // 3/0, 3/4: index 1 beats index 0 on grade, then index 2 beats index 1 on enchant, so the
        // result is index 2.
        for(int i = 0; i < EquipmentArrays.Length; ++i)
        {
            if(EquipmentArrays[i].tableData.Grade > enchantLevel)
            {
                enchantLevel = EquipmentArrays[i].tableData.Grade;
                targetIndex = i;
                continue;
            }
            else if(EquipmentArrays[i].tableData.Grade == enchantLevel)
            {
                if(EquipmentArrays[targetIndex].EnchantLevel < EquipmentArrays[i].EnchantLevel)
                {
                    targetIndex = i;
                    continue;
                }
            }
        }

        // With an empty inventory the method returns here, after the hero is already set, and
        // CurrentEquip is left unchanged.
        if (EquipmentArrays.Length == 0)
            return;

        var equipTableData = EquipmentArrays[targetIndex];

        // Equipment icons use IconResource as it is, while hero paths get the character_icon/
        // prefix.
        string equipPath =  equipTableData.tableData.IconResource;

        CurrentEquip.SetAppearenceForEquipmentData(
                                                   Singleton.Normal<ResourceManager>.Instance.LoadSprite(equipPath), 
                                                   equipTableData.EnchantLevel, 
                                                   equipTableData.tableData.Grade
                                                   );
    }

    /// <summary>
    /// Fills the right column only from the linked account's JSON: the nickname, plus the hero and
    /// equipment metadata ids and enchant levels, which select table rows and icon sprites.
    /// </summary>
    public void SetTargetAccountInfo()
    {
        // JSON numbers are cast to int, so any fractional part is dropped.
        int heroId = (int)Data.UserDataJson["hero_metadata_id"].Number;
        int equipId = (int)Data.UserDataJson["equipment_metadata_id"].Number;
        int heroEnchant = (int)Data.UserDataJson["hero_enchant_level"].Number;
        int equipEnchant = (int)Data.UserDataJson["equipment_enchant_level"].Number;

        if (!string.IsNullOrEmpty(Data.UserDataJson["nickname"].Str))
            TargetAccountNickname.text = Data.UserDataJson["nickname"].Str;
        else
            TargetAccountNickname.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("user_nickname_not_exist");

        var heroTableData = Singleton.Normal<CharacterManager>.Instance.GetTableData(heroId);
        var equipTableData = Singleton.Normal<CSVData>.Instance.GetEquipmentDataById(equipId);

        string heroPath = string.Format("{0}/{1}", "character_icon", heroTableData.CharacterIconResource);
        string equipPath = equipTableData.IconResource;

        TargetHero.SetAppearenceForHeroData(
                                            Singleton.Normal<ResourceManager>.Instance.LoadSprite(heroPath),
                                            heroEnchant,
                                            heroTableData.Grade
                                            );

        TargetEquip.SetAppearenceForEquipmentData(
                                                  Singleton.Normal<ResourceManager>.Instance.LoadSprite(equipPath),
                                                  equipEnchant,
                                                  equipTableData.Grade
                                                  );
    }
}
