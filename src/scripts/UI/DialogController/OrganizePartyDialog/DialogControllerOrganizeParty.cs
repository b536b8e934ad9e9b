/*
 * Shows the party organizing dialog: Build copies the title, description and hero lists from the
 * dialog data into the hero selector. Confirming a selection hands the chosen hero IDs to the
 * caller's callback and then closes this dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerOrganizeParty : DialogController
{
    private DialogDataOrganizeParty _data;

    public UiHeroSelector _uiHeroSelector;
    public Text TitleText;
    public Text ExplainText;

    public override void Build(DialogData data)
    {
        // Any other kind of dialog data leaves the dialog unchanged.
        if (data is DialogDataOrganizeParty == false)
        {
            return;
        }

        _data = data as DialogDataOrganizeParty;
        TitleText.text = _data.Title;
        ExplainText.text = _data.Desc;
        _uiHeroSelector.Init(
            _data.AlreadySelectedHeroes,
            _data.DeployableHeroes,
            _data.OrganizableHeroCount,
            _data.HaveToFillUp,
            (List<int> list) =>
            {
                // The caller's callback runs before the dialog is popped, so it sees the chosen
                // list while this dialog is still open.
                _data.ConfirmPartyMember(list);
                Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.OrganizeParty);
            },
            _data.DoSlotTreatment,
            _data.Comparer);
        // Redisplay runs after Init so that the selector shows the lists it has just been given.
        _uiHeroSelector.RedisplaySelector();
    }

    public void OnClickExit()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.OrganizeParty);
    }
}
