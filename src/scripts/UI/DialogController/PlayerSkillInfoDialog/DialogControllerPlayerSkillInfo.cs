/*
 * Fills the player skill info dialog with localized skill names and descriptions and closes it
 * when its button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerPlayerSkillInfo : DialogController
{
    public Text[] PlayerSkillNameTexts;
    public Text[] PlayerSkillDescriptionTexts;

    public Text CloseButtonText;
    public override void Build(DialogData data)
    {

        // The data is checked by its dialog type, not by its class.
        if (data.Type != DialogType.PlayerSkillInfo)
        {
            return;
        }
        CloseButtonText.text = "confirm".ToLocalized();
        // Localization keys are the prefix plus a 1-based index, so slot 0 reads
        // "str_name_player_skill1". The description array must have at least as many entries as
        // the name array.
        for (int i = 0; i < PlayerSkillNameTexts.Length; ++i)
        {
            int idx = i + 1;
            PlayerSkillNameTexts[i].text = string.Format("{0}{1}", "str_name_player_skill", idx.ToString()).ToLocalized();
            PlayerSkillDescriptionTexts[i].text = string.Format("{0}{1}", "str_desc_player_skill", idx.ToString()).ToLocalized();
        }
    }
    public override void OnClose()
    {
        base.OnClose();
    }

    public void OnClickButton()
    {

        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialogOnce(DialogType.PlayerSkillInfo);
    }
}
