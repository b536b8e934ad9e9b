/*
 * Shows the player's mailbox as a recycled scroll list, and removes mails once their rewards are
 * taken, one at a time or all at once. Build asks the server for the list once per opening, and
 * OnSuccessGetMailList parses the reply into MailData records keyed by mail ID. The scroll calls
 * SetData to fill each visible row by its index. GetReward and SuccessRecieveAll shrink the two
 * shared collections, and RefreshMailList then resizes the scroll and updates the empty text and
 * the receive-all button. After a bulk take, the rewards from the reply are shown in a reward
 * dialog.
 */
using Boomlagoon.JSON;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class DialogControllerMailBox : DialogController
{
    private DialogDataMailBox Data { get; set; }
    public GridLayoutGroup Grid;

    public UIScrollRect MailListScroll;

    /// <summary>
    /// Makes Build fetch the list only on the first call per opening. OnClose clears it, so the
    /// next opening fetches again.
    /// </summary>
    private bool isInitialize = false;

    public Text MailBoxTitle;
    public Text EmptyText;
    public Button RecieveAllButton;
    public Text RecieveAllText;

    /// <summary>
    /// mailIds maps a scroll row index to a mail ID, and mailDatas holds the content for that ID.
    /// Both must hold the same IDs, or SetData would look up a missing key.
    /// </summary>
    private List<ulong> mailIds = new List<ulong>();
    private Dictionary<ulong, MailData> mailDatas = new Dictionary<ulong, MailData>();

    protected override void Awake()
    {
        base.Awake();

        // Passing true also finds inactive rows. Each existing row is wired to GetReward and
        // hidden until the scroll fills it.
        MailBoxListItem[] items = GetComponentsInChildren<MailBoxListItem>(true);
        foreach (MailBoxListItem i in items)
        {
            i.Initialize(GetReward);
            i.gameObject.SetActive(false);
        }

        RecieveAllText.text = "recieve_all".ToLocalized("[Receive all]");
        MailBoxTitle.text = "title_mailbox".ToLocalized();

        // The scroll calls SetData with the row object and the data index it should show.
        MailListScroll.SetObject = SetData;
    }

    public override void Build(DialogData data)
    {
        if ((data is DialogDataMailBox) == false)
        {
            Debug.LogError("Invalid dialog data!");
            return;
        }

        if (isInitialize == false)
        {
            isInitialize = true;
            Data = data as DialogDataMailBox;
            // The request is asynchronous; the list is filled only when OnSuccessGetMailList runs.
            APIHelper.MailboxList(OnSuccessGetMailList);
        }
    }

    public void OnSuccessGetMailList(JSONObject json)
    {
        var recievedData = json.GetArray("result");
        for (int i = 0; i < recievedData.Length; ++i)
        {
            var data = new MailData();
            data.TitleText = recievedData[i].Obj["title"].Str;
            data.MailContent = recievedData[i].Obj["content"].Str;

            data.SendDate = ServerTime.ConvertLocalTime(recievedData[i].Obj["created_date"].Str).Date.ToString("yyyy-MM-dd");
            data.MailRewardID = (ulong)recievedData[i].Obj["id"].Number;

            // The mail_type string is upper-cased before parsing, so its case does not matter as
            // long as it names a MailData.Type member.
            data.MailType = EnumUtility.Parse<MailData.Type>(recievedData[i].Obj["mail_type"].Str.ToUpper());

            // Params stays unset for mails that have no params array.
            JSONArray arr = recievedData[i].Obj["params"].Array;
            if (arr != null)
            {
                data.Params = new System.Object[arr.Length];
                for (int param = 0; param < arr.Length; ++param)
                {
                    data.Params[param] = arr[param].Str;
                }
            }

            data.ExpireDate = ServerTime.ConvertLocalTime(recievedData[i].Obj["expire_date"].Str);

            // Keyed by ID, so a repeated ID overwrites the earlier entry instead of adding a row.
            mailDatas[data.MailRewardID] = data;
        }

        // Row order follows the dictionary's key enumeration, not the order of the server array.
        mailIds = new List<ulong>(mailDatas.Keys);

        MailListScroll.Init(mailDatas.Count);
        MailListScroll.Refresh();

        // Tests the raw server array. RefreshMailList below sets the empty text again if no mails
        // remain.
        EmptyText.text = json.GetArray("result").Length > 0 ? string.Empty : Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("mail_box_empty", string.Empty);

        if (mailDatas.Count > 0)
        {
            // The largest ID is taken as the newest mail and is stored with its expiry date.
            var maxID = mailIds.Max();
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetNewestMail(maxID, mailDatas[maxID].ExpireDate);
        }

        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SawMail();
        RefreshMailList();
    }

    public override void OnClose()
    {
        base.OnClose();

        isInitialize = false;
    }
    public void SetData(GameObject go, int childindex, int dataindex)
    {
        var item = go.GetComponent<MailBoxListItem>();
        item.Initialize(GetReward);
        // Guards against indexing into empty collections when the scroll asks for a row with no
        // mail left.
        if (mailDatas.Count > 0)
        {
            item.UpdateByData(mailDatas[mailIds[dataindex]]);
        }
    }

    /// <summary>
    /// Removes the mail locally only; this method makes no server call.
    /// </summary>
    void GetReward(ulong id)
    {
        mailIds.Remove(id);
        mailDatas.Remove(id);
        RefreshMailList();
    }

    public void OnClickCloseBtn()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.MailBox);
    }

    public void RecieveAllCallback()
    {
        // Sends every ID still listed, so the reply covers the whole visible mailbox.
        APIHelper.MailboxTake(mailIds, SuccessRecieveAll);
    }

    private void SuccessRecieveAll(JSONObject json)
    {
        List<ulong> invalidIds = new List<ulong>();
        foreach (var id in json.GetArray("invalid_ids"))
        {
            invalidIds.Add((uint)id.Number);
        }

        // Keeps only the IDs the server named in invalid_ids and drops every other one as taken.
        // The dictionary is filtered the same way on the next line, so the two stay in step.
        mailIds.RemoveAll(id => invalidIds.Contains(id) == false);
        mailDatas = mailDatas.Where(data => invalidIds.Contains(data.Key)).ToDictionary(data => data.Key, data => data.Value);
        RefreshMailList();

        if (json.ContainsKey("currency"))
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json.GetObject("currency"));
        }

        List<RewardStruct> rewardList = new List<RewardStruct>();
        foreach (var result in json.GetArray("result"))
        {
            // A null reward list from GetReward counts as no rewards, so one empty entry does not
            // stop the rest.
            rewardList.AddRange(Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(result.Obj) ?? new List<RewardStruct>());
        }

        var recieveAll = new DialogDataReward("reward_mail", rewardList.ToArray(), ConstantValue.MailRewardShowingTime);
        // PushFirst puts the reward dialog at the front of the dialog queue.
        Singleton.Normal<DialogManager>.Instance.PushFirst(recieveAll);
    }

    private void RefreshMailList()
    {
        MailListScroll.SetItemCount(mailIds.Count);
        MailListScroll.Refresh();

        if (mailIds.Count == 0)
        {
            EmptyText.text = "mail_box_empty".ToLocalized();
        }

        // The button is disabled when nothing is left to take.
        RecieveAllButton.interactable = mailIds.Count > 0;
    }
}

public class DialogDataMailBox : DialogData
{
    public DialogDataMailBox()
        : base(DialogType.MailBox)
    {
    }
}
