/*
 * Shows a warning dialog before entering a dungeon: the title, the dungeon's description and up to
 * one row per skill slot for the dungeon's passive skills, all resolved through the language
 * manager. The data object carries the dungeon record and a callback, and the controller runs that
 * callback when the dialog closes, so the caller's next step waits until the player dismisses the
 * caution.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerDungeonCaution : DialogController
{
    public Text TitleText;
    public Text DungeonDescriptionText;
    public Text ConfirmButtonText;

    public Text[] SkillNameTexts;
    public Image[] SkillIconImages;
    public Text[] SkillDescriptionTexts;
    public GameObject[] SkillSet;

    public DialogDataDungeonCaution Data;

    public override void Build(DialogData data)
    {
        // Any other dialog type leaves the existing texts and Data untouched.
        if (data.Type != DialogType.DungeonCaution) return;

        Data = data as DialogDataDungeonCaution;

        TitleText.text = LanguageManager.Instance.ConvertStringInLanguage("dungeon_caution_title", string.Empty);
        DungeonDescriptionText.text = LanguageManager.Instance.ConvertStringInLanguage(Data.Data.Description, string.Empty);
        ConfirmButtonText.text = LanguageManager.Instance.ConvertStringInLanguage("confirm", string.Empty);

        // The number of slots comes from the inspector arrays, and the number of passives comes
        // from PassiveName; PassiveIcon and PassiveDesc are read at the same index, so they need
        // at least as many entries as PassiveName.
        for (int i = 0; i < SkillNameTexts.Length; i++)
        {
            // For example, with four slots and two passives, slots 0 and 1 are filled and slots 2
            // and 3 are hidden.
            if (Data.Data.PassiveName.Length <= i)
            {
                SkillSet[i].SetActive(false);
                continue;
            }

            SkillSet[i].SetActive(true);

            SkillIconImages[i].sprite = ResourceManager.Instance.LoadSprite("skill_icon/" + Data.Data.PassiveIcon[i]);
            SkillNameTexts[i].text = LanguageManager.Instance.ConvertStringInLanguage(Data.Data.PassiveName[i], string.Empty);
            SkillDescriptionTexts[i].text = LanguageManager.Instance.ConvertStringInLanguage(Data.Data.PassiveDesc[i], string.Empty);
        }
    }

    public void OnClickClose()
    {
        DialogManager.Instance.PopTargetedDialog(DialogType.DungeonCaution);
    }

    public override void OnClose()
    {
        base.OnClose();

        // The callback runs after the base close handling, once per close.
        Data.CallBack();
    }
}

/// <summary>
/// Carries the dungeon record and the close callback for the caution dialog; both are fixed in the
/// constructor.
/// </summary>
public class DialogDataDungeonCaution : DialogData
{
    public DialogDataDungeonCaution(CSVData.DungeonData data, Action callback) : base(DialogType.DungeonCaution)
    {
        Data = data;
        CallBack = callback;
    }

    public CSVData.DungeonData Data { get; private set; }
    public Action CallBack { get; private set; }
}
