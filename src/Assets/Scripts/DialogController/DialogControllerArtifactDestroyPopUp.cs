/*
 * Confirmation popup for destroying an owned artifact. Build passes the dialog data to every panel
 * under the first child and copies the reward and cost from the information panel. The destroy
 * button sends the sell request and closes the detail popup and this popup right away. The reply
 * then updates the artifact list, coins, gems and artifact effects in PlayerData, and shows a
 * reward dialog. A failed request shows an alert whose confirm action closes this popup.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerArtifactDestroyPopUp : DialogController
{
    private DialogDataArtifactDestroyPopUp _data;
    private ArtifactDialogPanelBase<DialogDataArtifactDestroyPopUp>[] Panels;

    double _rewardAncientCoins;
    int _costGems;

    public override void Build(DialogData data)
    {
        if (!(data is DialogDataArtifactDestroyPopUp))
        {
            return;
        }

        _data = data as DialogDataArtifactDestroyPopUp;

        // The panels are looked up again on every Build, so panels added or removed between
        // openings are picked up.
        Panels = transform.GetChild(0).GetComponentsInChildren<ArtifactDialogPanelBase<DialogDataArtifactDestroyPopUp>>();
        Initialize();
        // Stops at the first information panel; any later one is ignored.
        for(int i = 0; i<Panels.Length;i++)
        {
            if(Panels[i] is ArtifactDestroyInformationPanel)
            {
                ArtifactDestroyInformationPanel temp = (ArtifactDestroyInformationPanel)Panels[i];
                _rewardAncientCoins = temp._originData.Reward;
                _costGems = temp._originData.Cost;
                break;
            }
        }
    }

    void Initialize()
    {
        for (int i = 0; i < Panels.Length; i++)
        {
            Panels[i].Initialize(_data, _data.ID);
        }
    }

    private void DestroyArtifact()
    {
        APIHelper.ArtifactSell(new JSONObject()
            {{"artifact_id", _data.ID}}, ArtifactDestroySuccessCallBack, ArtifactDestroyFailCallBack);
    }
    void ArtifactDestroySuccessCallBack(JSONObject json)
    {
        // The reward shown is the new coin total minus the current balance, for example 1200 −
        // 1000 = 200. It must be read before SetAncientCoin below overwrites that balance.
        double DiffValue = (int)json.GetNumber("ancient_coin") - Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AncientCoin;

        RewardStruct[] rewardStructs = new RewardStruct[1];
        rewardStructs[0] = new RewardStruct(RewardStruct.RewardType.ANCIENT_COIN, "images/ui/ancient_coin", DiffValue);

        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.RemoveOwnedArtifactByIDs((int)json["artifact_id"].Number, _data.MetaDataID);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetAncientCoin((int)json["ancient_coin"].Number);
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem((int)json["gem"].Number);
        // Artifact effects are applied again after the removal, so they no longer include the
        // destroyed artifact.
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.ApplyingArtifactValues();
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CheckPossessArtifcatCount();

        DialogDataReward dialogData = new DialogDataReward("artifact_destroy_title", rewardStructs, 5f, DialogDataReward.Effect.NONE);
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.ArtifactRemove);
    }
    void ArtifactDestroyFailCallBack(JSONObject json)
    {
        Action action = () => { Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ArtifactDestroyPopUp); };
        string title = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("request_failure_title", string.Empty);
        // The localised failure title is used as both the alert's title and its message.
        DialogDataAlert dialogData = new DialogDataAlert(title, title, action);
        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }

    public void DestroyButtonCallBack()
    {
        UISoundController.Play(UISoundType.Button);
        // The request is only sent here; the two popups close at once without waiting, and the
        // callbacks run later.
        DestroyArtifact();
        PlayerData runTimeData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ArtifactDetailPopUp);
        // DialogType is this controller's own dialog type, so this closes the destroy popup
        // itself.
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType);
    }

    public void CancleButtonCallBack()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ArtifactDestroyPopUp);
    }

    public void CloseButtonCallBack()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ArtifactDestroyPopUp);
    }
}
