/*
 * Shows the offline earnings popup. Build accepts only the offline-situation data object and
 * caches it along with the language manager. SetText then copies the data's prepared strings and
 * formats both gold amounts with BigNumberToString. Closing the popup runs the data's optional
 * callback after the base close logic.
 */
using UnityEngine;
using UnityEngine.UI;
using static CSVData;

public class DialogControllerOfflineSituationPopup : DialogController
{
    public Text
        Title,
        Description,
        GoldTitle,
        BattleGoldDescText,
        QuestGoldDescText,
        BattleGoldText,
        QuestGoldText,
        Confirm
        ;

    public DialogDataOfflineSituationPopup Data { get; private set; }
    private LanguageManager _languageManager;

    public override void Build(DialogData data)
    {
        // Any other data type leaves the popup unchanged.
        if (!(data is DialogDataOfflineSituationPopup))
            return;

        Data = data as DialogDataOfflineSituationPopup;
        _languageManager = Singleton.Normal<LanguageManager>.Instance;
        SetText();
    }

    public override void OnClose()
    {
        base.OnClose();
        if (Data.Callback != null)
        {
            Data.Callback();
        }
    }

    private void SetText()
    {
        Title.text = Data.MainTitle;
        Description.text = Data.Message;
        GoldTitle.text = Data.GoldTitle;
        BattleGoldText.text = StringUtil.BigNumberToString(Data.BattleGoldText);
        QuestGoldText.text = StringUtil.BigNumberToString(Data.QuestGoldText);
        BattleGoldDescText.text = Data.BattleGoldDescText;
        QuestGoldDescText.text = Data.QuestGoldDescText;
        // Only the confirm label is translated here; the other texts are already built through the
        // language manager inside the data object.
        Confirm.text = _languageManager.ConvertStringInLanguage("confirm");
    }

    public void ConfirmButtonCallBack()
    {
        // The button only pops this dialog type; the data callback is invoked from OnClose, not
        // here.
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.OfflineSituationPopup);

    }
}
