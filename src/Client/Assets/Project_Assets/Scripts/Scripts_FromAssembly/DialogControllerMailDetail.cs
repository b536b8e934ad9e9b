/*
 * Shows one mail's title and body and lets the player take its reward. Build picks the display
 * rule from MailData.Type: each type reads TitleText, MailContent and the string Params the
 * mailbox parsed in its own way, often through LanguageManager keys. OnClickGetReward sends this
 * mail's ID to the server. On success the controller first runs the caller's callback with that
 * ID, then closes itself, updates currency and pushes a reward dialog built from the reply. A mail
 * type not named in the switch leaves the title and body texts unchanged from the last mail shown.
 */
using Boomlagoon.JSON;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class DialogControllerMailDetail : DialogController
{

    private DialogDataMailDetail Data;
    public Text Title;
    public Text Contents;
    public Text BtnText;
    public Button GetRewardButton;

    public override void Build(DialogData data)
    {
        // Wrong data is ignored silently, and the previous Data and texts stay in place.
        if ((data is DialogDataMailDetail) == false)
        {
            return;
        }

        Data = data as DialogDataMailDetail;
        // Re-enabled on each Build, since this controller object is reused between mails.
        GetRewardButton.interactable = true;

        switch (Data.Data.MailType)
        {
            case MailData.Type.STR:
                {
                    // The patterns are escaped backslash sequences, so this acts on literal
                    // backslash-n text rather than real newlines. Literal \r\n is first reduced to
                    // \n, then every literal \n is deleted, which leaves the title on one line.
                    Title.text = Data.Data.TitleText.Replace("\\r\\n", "\\n").Replace("\\n", string.Empty);
                    Contents.text = Singleton.Normal<LanguageManager>.Instance.ConvertNewLine(Data.Data.MailContent);
                    break;
                }
            case MailData.Type.STRKEY:
                {
                    Title.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.TitleText, string.Empty);
                    Contents.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.MailContent, string.Empty);
                    break;
                }
            case MailData.Type.STAGE:
                {
                    string text = Data.Data.TitleText.ToLocalized();
                    // Params[0] must be an integer string and becomes argument {0} of the
                    // localized title format.
                    int param1 = int.Parse((string)Data.Data.Params[0]);
                    Title.text = string.Format(text, param1);

                    int param2 = int.Parse((string)Data.Data.Params[1]);
                    // Params[1] is a count, shown after the body only when it is not 1. For
                    // example, Params {"12","3"} gives the title formatted with 12 and the body
                    // "<localized content> 3".
                    if (param2 == 1)
                    {
                        Contents.text = Data.Data.MailContent.ToLocalized();
                    }
                    else
                    {
                        Contents.text = string.Format("{0} {1}", Data.Data.MailContent.ToLocalized(), param2);
                    }
                    break;
                }
            case MailData.Type.ADMIN:
            case MailData.Type.TEST:
            case MailData.Type.EVENT: // this is a server side msg.. 
                {
                    Title.text = Data.Data.TitleText.Replace("\\r\\n", "\\n").Replace("\\n", string.Empty);
                    Contents.text = Singleton.Normal<LanguageManager>.Instance.ConvertNewLine(Data.Data.MailContent);
                    break;
                }
            case MailData.Type.ATTEND:
                {
                    string rewardgroupKey = string.Empty;
                    // With fewer than 4 params, Params[0] and Params[1] fill the title and
                    // Params[2] is the reward group key. With 4 or more, Params[0] is an event
                    // index, the title uses Params[1] and Params[2], and the key is Params[3].
                    if (Data.Data.Params.Length < 4)
                    {
                        Title.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_attend_reward_mail_title", string.Empty), Data.Data.Params[0], Data.Data.Params[1]);
                        rewardgroupKey = Data.Data.Params[2] as string;
                    }
                    else
                    {
                        var eventIdx = 0;
                        try
                        {
                            // If parsing fails, the index stays 0 and is then looked up like any
                            // other index.
                            eventIdx = int.Parse(Data.Data.Params[0] as string);
                        }
                        catch { }

                        if (Singleton.Normal<EventManager>.Instance.AttendEvents.ContainsKey(eventIdx))
                        {
                            var eventData = Singleton.Normal<EventManager>.Instance.AttendEvents[eventIdx];

                            switch (eventData.Type)
                            {
                                // Monthly events, and indices not found in AttendEvents, use the
                                // standard title with Params[1] and Params[2]. Other event types
                                // put the event's own title in {0} and the day from Params[2] in
                                // {1}.
                                case EventManager.AttendEventData.TYPE.MONTHLY:
                                    Title.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_attend_reward_mail_title", string.Empty), Data.Data.Params[1], Data.Data.Params[2]);
                                    break;
                                default:
                                    Title.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_custom_attend_reward_mail_title", "[{0} Attendance reward ({1}day)]"), eventData.Title, Data.Data.Params[2]);
                                    break;
                            }
                        }
                        else
                        {
                            Title.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_attend_reward_mail_title", string.Empty), Data.Data.Params[1], Data.Data.Params[2]);
                        }

                        rewardgroupKey = Data.Data.Params[3] as string;
                    }

                    // A fifth param, when present, is used directly as the body, and the reward
                    // table is not read.
                    if (Data.Data.Params.Length >= 5)
                    {
                        Contents.text = Data.Data.Params[4] as string;
                    }
                    else
                    {
                        CSVData.RewardData dataA = Singleton.Normal<CSVData>.Instance.GetRewardData(rewardgroupKey);

                        // When the full key has no reward data, the last underscore and everything
                        // after it are cut off and the lookup runs once more. For example, "abc_2"
                        // is retried as "abc". A key with no underscore is simply looked up again
                        // unchanged.
                        if (dataA == null && rewardgroupKey != null) // try to lookup again..
                        {
                            var index = rewardgroupKey.LastIndexOf('_');
                            if (index != -1)
                            {
                                rewardgroupKey = rewardgroupKey.Substring(0, index);
                            }

                            dataA = Singleton.Normal<CSVData>.Instance.GetRewardData(rewardgroupKey);
                        }

                        var contents = new List<string>();
                        if (dataA == null)
                        {
                            // With no reward data, the body ends up as an empty string.
                            contents.Add(string.Empty);
                        }
                        else
                        {
                            // Type, Amount and TargetMetadataId are read as parallel arrays at the
                            // same index, and amounts are truncated to int for display.
                            for (int i = 0; i < dataA.Type.Length; ++i)
                            {
                                switch (dataA.Type[i])
                                {
                                    case "gem":
                                        contents.Add(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("gem", string.Empty) + " " + ((int)dataA.Amount[i]));
                                        break;
                                    case "gold":
                                        contents.Add(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("gold", string.Empty) + " " + ((int)dataA.Amount[i]));
                                        break;
                                    case "lottery":
                                        contents.Add(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_name_goddess_roulette", string.Empty));
                                        break;
                                    case "rune_stone":
                                        contents.Add(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("rune_stone", string.Empty) + " " + ((int)dataA.Amount[i]));
                                        break;
                                    case "hero":
                                        CharacterTableData charData = Singleton.Normal<CharacterManager>.Instance.GetTableData(dataA.TargetMetadataId[i]);
                                        // The format key is the reward group key plus "_hero",
                                        // filled with the hero's grade and localized name.
                                        // Equipment below works the same way with "_weapon".
                                        contents.Add(string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(string.Format("{0}_{1}", rewardgroupKey, "hero"), string.Empty), charData.Grade, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(charData.Description.CharacterNameKey, string.Empty)));
                                        break;
                                    case "equipment":
                                        CSVData.EquipmentData equipmentData = Singleton.Normal<CSVData>.Instance.GetEquipmentDataById(dataA.TargetMetadataId[i]);
                                        contents.Add(string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(string.Format("{0}_{1}", rewardgroupKey, "weapon"), string.Empty), equipmentData.Grade, Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(equipmentData.Name, string.Empty)));
                                        break;
                                    case "ancient_coin":
                                        contents.Add(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("ancient_coin", string.Empty) + " " + ((int)dataA.Amount[i]));
                                        break;
                                    case "honor_coin":
                                        contents.Add(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("honor_coin", string.Empty) + " " + ((int)dataA.Amount[i]));
                                        break;
                                    case "dungeon_ticket":
                                        contents.Add(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("dungeon_ticket", string.Empty) + " " + ((int)dataA.Amount[i]));
                                        break;
                                    default:
                                        // Any other type that contains "soul_stone" is shown by
                                        // its localized name with no amount. Types matching
                                        // nothing add no entry.
                                        if (dataA.Type[i].IndexOf("soul_stone") != -1)
                                        {
                                            contents.Add(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(dataA.Type[i], string.Empty));
                                        }
                                        break;
                                }
                            }
                        }

                        // Entries are joined with a comma and no space, for example "<gem>
                        // 100,<gold> 500".
                        Contents.text = string.Join(",", contents.ToArray());
                    }

                    break;
                }
            case MailData.Type.COUPON:
                {
                    // The raw title is the fallback text for both lines. If the content key has no
                    // translation, the body shows the title text.
                    Title.text = Data.Data.TitleText.ToLocalized(Data.Data.TitleText);
                    Contents.text = Data.Data.MailContent.ToLocalized(Data.Data.TitleText);
                    break;
                }
            case MailData.Type.LEAGUE:
                {
                    // The number of params selects the layout. One param is either a promotion
                    // title with a localized league ID or a formatted body. Seven params fill
                    // three title arguments and four body arguments, with Params[1], [2], [4] and
                    // [5] localized first. Any other count blanks both texts.
                    switch (Data.Data.Params.Length)
                    {
                        case 1:
                            if (Data.Data.TitleText == "str_name_league_promotion_reward")
                            {
                                var leagueID = (string)Data.Data.Params[0];

                                Title.text = string.Format(Data.Data.TitleText.ToLocalized(), leagueID.ToLocalized());
                                Contents.text = Data.Data.MailContent;
                            }
                            else
                            {
                                Title.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.TitleText, string.Empty);
                                Contents.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.MailContent, string.Empty), Data.Data.Params[0]);
                            }
                            break;
                        case 7:
                            {
                                Title.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.TitleText, string.Empty),
                                    Data.Data.Params[0],
                                    Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.Params[1] as string, string.Empty),
                                    Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.Params[2] as string, string.Empty));
                                Contents.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.MailContent, string.Empty),
                                    Data.Data.Params[3],
                                    Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.Params[4] as string, string.Empty),
                                    Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.Params[5] as string, string.Empty),
                                    Data.Data.Params[6]);
                                break;
                            }
                        default:
                            {
                                Title.text = Contents.text = string.Empty;
                                break;
                            }
                    }
                    break;
                }
            case MailData.Type.SHOP:
                {
                    // Params[0] : ItemID
                    var title = Data.Data.TitleText == null ? string.Empty : Data.Data.TitleText.Replace("\\r\\n", "\\n").Replace("\\n", "\n");
                    var content = Data.Data.MailContent == null ? string.Empty : Data.Data.MailContent.Replace("\\r\\n", "\\n").Replace("\\n", "\n");

                    // The shop item, found from the ID in Params[0], fills only the parts that are
                    // empty. If the item is not found, the empty parts stay empty.
                    if (title == string.Empty || content == string.Empty)
                    {
                        int itemID = System.Convert.ToInt32(Data.Data.Params[0]);
                        var itemData = Singleton.Normal<CSVData>.Instance.GetShopItem(itemID);

                        if (itemData == null)
                        {
                            Title.text = title;
                            Contents.text = content;
                        }
                        else
                        {
                            Title.text = title == string.Empty ? Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(itemData.Name, string.Empty) : title;
                            Contents.text = content == string.Empty ? Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(itemData.Description, string.Empty) : content;
                        }
                    }
                    else
                    {
                        Title.text = title;
                        Contents.text = content;
                    }

                    break;
                }
            case MailData.Type.RECOMMEND:
                {
                    Title.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.TitleText, string.Empty);
                    // The whole Params array is passed as the format arguments, so Params[0] fills
                    // {0}, Params[1] fills {1}, and so on.
                    Contents.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(Data.Data.MailContent, string.Empty), Data.Data.Params);
                    break;
                }
        }

        BtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_get_reward", string.Empty);
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public void OnClickCloseBtn()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.MailDetail);
    }

    public void OnClickGetReward()
    {
        UISoundController.Play(UISoundType.Button);
        // Takes only this mail; the server reply goes to OnSuccessGetReward.
        APIHelper.MailboxTake(new List<ulong>() { Data.Data.MailRewardID }, OnSuccessGetReward);
    }

    public void OnSuccessGetReward(JSONObject json)
    {
        // Runs before the dialog closes and the rewards are shown, so the caller's list is updated
        // first.
        if (Data.Callback != null)
        {
            Data.Callback.Invoke(Data.Data.MailRewardID);
        }

        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.MailDetail);

        if (json.ContainsKey("currency"))
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json.GetObject("currency"));
        }

        List<RewardStruct> rewardList = new List<RewardStruct>();
        foreach (var result in json.GetArray("result"))
        {
            // A null reward list counts as no rewards, the same as in the mailbox's receive-all
            // path.
            rewardList.AddRange(Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(result.Obj) ?? new List<RewardStruct>());
        }

        var get = new DialogDataReward("reward_mail", rewardList.ToArray(), ConstantValue.MailRewardShowingTime);
        Singleton.Normal<DialogManager>.Instance.PushFirst(get);
    }
}

public class DialogDataMailDetail : DialogData
{
    public MailData Data { get; private set; }
    /// <summary>
    /// Optional: OnSuccessGetReward skips it when it is null.
    /// </summary>
    public System.Action<ulong> Callback { get; private set; }
    public DialogDataMailDetail(MailData data, System.Action<ulong> callback)
        : base(DialogType.MailDetail)
    {
        Data = data;
        Callback = callback;
    }
}
