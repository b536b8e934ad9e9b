/*
 * Drives one row of the adventure list, showing one OwnAdventureData and its button. UpdateByData
 * stores the data, fills the labels and icons, then calls ChangeState. ChangeState picks one of
 * three states from whether the adventure was dispatched and how much of its shortened run time
 * has passed. While the state is Excuted, Update ticks the countdown each frame. OnClickBtn acts
 * on the current state: it opens a dispatch dialog or an info dialog, or it sends a reward request
 * whose success handler updates player data, shows the reward dialog and posts AdventureEnd.
 * UpdateByData must run before ChangeState, Update or a click, because they all read Data.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdventureListItem : MonoBehaviour
{
    /// <summary>
    /// Set by ChangeState and Update. UIComponentAdventureTab also reads it to decide whether a
    /// list refresh is allowed.
    /// </summary>
    public AdventureListItem.AdventureState CurrentState;
    public Slider ProgressBar;
    public Button AdventureBtn;
    public Image AdventureIcon;
    public Image AdventureRewardIcon;
    public Text ProgressDurationText;
    public Text AdventureName;
    public Text DifficultyText;
    public Text DurationTime;
    public Text BtnText;
    public Text RewardText;
    public RectTransform TopMargin;
    public RectTransform BottomMargin;
    /// <summary>
    /// Null until the first UpdateByData call. ChangeState treats a null value as not yet
    /// dispatched.
    /// </summary>
    public OwnAdventureData Data { get; private set; }

    /// <summary>
    /// Excutable means not yet dispatched. Excuted means dispatched and still running. AdventureEnd
    /// means the run time is used up and the button now claims the reward.
    /// </summary>
    public enum AdventureState
    {
        Excutable,
        Excuted,
        AdventureEnd
    }

    /// <summary>
    /// Localized labels use the UI string font, while the countdown uses the number font because it
    /// shows only digits and separators.
    /// </summary>
    public void Start()
    {
        this.AdventureName.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        this.DifficultyText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        this.BtnText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        this.RewardText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        this.DurationTime.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        this.ProgressDurationText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
    }

    /// <summary>
    /// sizeDelta is relative to the anchors, so a width of 6 makes a margin 6 units wider than its
    /// anchored span and -40 makes it 40 narrower. The first row gets the wide margin at the top,
    /// the last row gets it at the bottom, and the edges between rows stay narrow.
    /// </summary>
    public void SetMargin(LIST_ITEM_POSITION position)
    {
        switch (position)
        {
            case LIST_ITEM_POSITION.TOP:
                this.TopMargin.sizeDelta = new Vector2(6f, 2f);
                this.BottomMargin.sizeDelta = new Vector2(-40f, 2f);
                break;
            case LIST_ITEM_POSITION.MIDDLE:
                this.TopMargin.sizeDelta = new Vector2(-40f, 2f);
                this.BottomMargin.sizeDelta = new Vector2(-40f, 2f);
                break;
            case LIST_ITEM_POSITION.BOTTOM:
                this.TopMargin.sizeDelta = new Vector2(-40f, 2f);
                this.BottomMargin.sizeDelta = new Vector2(6f, 2f);
                break;
        }
    }

    public void UpdateByData(OwnAdventureData data)
    {
        this.Data = data;
        // The sprite is found by the table's image name under the images/adventure_icon path of a
        // Resources folder.
        this.AdventureIcon.sprite = Resources.Load<Sprite>(string.Format("images/adventure_icon/{0}", this.Data.TableData.ImageResource));
        this.AdventureName.text = string.Format("{0} Lv.{1}", Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(data.TableData.Name, string.Empty), this.Data.TableData.Level);
        this.DifficultyText.text = string.Format("{0} : {1}", Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_difficulty", string.Empty), string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.AdventureSuitableEnchantLevel, string.Empty), this.Data.TableData.SuitableDifficulty.ToString()));
        // The shown duration is the table run time after any adventure-shortening event, measured
        // from now. For example, 5400 seconds puts 1 in the hour slot and 30 in the minute slot.
        // TotalHours is cast to int so that runs longer than a day keep counting hours instead of
        // wrapping.
        TimeSpan timeSpan = new TimeSpan(0, 0, (int)Singleton.Normal<EventManager>.Instance.GetShortenSeconds(EventManager.SHORTEN_TYPE.ADVENTURE, ServerTime.Now, this.Data.TableData.RunDuration));
        this.DurationTime.text = string.Format("{0} : {1}{2} {3}{4}", new object[] {
        Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_totaltime", string.Empty),
        (int)timeSpan.TotalHours,
        Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("hour", string.Empty),
        timeSpan.Minutes,
        Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("minute", string.Empty)});
        this.RewardText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("main_reward", string.Empty);
        if (this.Data.TableData.MainRewardName == null)
        {
            UnityEngine.Debug.Log((object)(this.Data.AdventureMetadataID.ToString() + (this.Data.TableData.SuitableDifficulty + 1).ToString()));
        }
        this.AdventureRewardIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSpriteNoPooling(this.Data.TableData.IconRewardResource);
        // ChangeState reads the Data stored above, so it has to come last.
        this.ChangeState();
    }

    /// <summary>
    /// Recomputes the state from Data, then sets label visibility and button text to match. Here
    /// the slider value counts remaining seconds. With a shortened total of 3600 and 4000 seconds
    /// elapsed, the value is -400, the slider clamps it to its minimum of 0, and the row becomes
    /// AdventureEnd.
    /// </summary>
    public void ChangeState()
    {
        this.CurrentState = AdventureListItem.AdventureState.Excutable;
        if (this.Data != null && this.Data.IsExcuted)
        {
            this.CurrentState = AdventureListItem.AdventureState.Excuted;
            this.DurationTime.gameObject.SetActive(false);
            this.ProgressBar.gameObject.SetActive(true);
            this.ProgressBar.maxValue = (float)(int)Singleton.Normal<EventManager>.Instance.GetShortenSeconds(EventManager.SHORTEN_TYPE.ADVENTURE, this.Data.AdventureStartTime, this.Data.TableData.RunDuration);
            this.ProgressBar.minValue = 0.0f;
            this.ProgressBar.value = this.ProgressBar.maxValue - (float)(ServerTime.Now - this.Data.AdventureStartTime).TotalSeconds;
            if ((double)this.ProgressBar.value <= 0.0)
                this.CurrentState = AdventureListItem.AdventureState.AdventureEnd;
        }
        // AdventureEnd hides both the duration label and the progress bar, leaving only the button
        // to claim the reward.
        switch (this.CurrentState)
        {
            case AdventureListItem.AdventureState.Excutable:
                this.ProgressBar.gameObject.SetActive(false);
                this.DurationTime.gameObject.SetActive(true);
                this.BtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_dispatch_title", string.Empty);
                break;
            case AdventureListItem.AdventureState.Excuted:
                this.DurationTime.gameObject.SetActive(false);
                this.ProgressBar.gameObject.SetActive(true);
                this.ProgressBar.maxValue = Singleton.Normal<EventManager>.Instance.GetShortenSeconds(EventManager.SHORTEN_TYPE.ADVENTURE, this.Data.AdventureStartTime, this.Data.TableData.RunDuration);
                this.ProgressBar.minValue = 0.0f;
                this.ProgressBar.value = this.ProgressBar.maxValue - (float)(ServerTime.Now - this.Data.AdventureStartTime).TotalSeconds;
                this.BtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_info_text", string.Empty);
                break;
            case AdventureListItem.AdventureState.AdventureEnd:
                this.DurationTime.gameObject.SetActive(false);
                this.ProgressBar.gameObject.SetActive(false);
                this.BtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_get_reward", string.Empty);
                break;
        }
    }

    /// <summary>
    /// Runs every frame but does work only for a running adventure. It sets the slider value to
    /// elapsed seconds and shows the maximum minus that: with a maximum of 3600 and 1000 seconds
    /// elapsed, the label reads 00 : 43 : 20. When elapsed time reaches the maximum, the row
    /// switches to AdventureEnd directly, without calling ChangeState.
    /// </summary>
    public void Update()
    {
        if (this.CurrentState != AdventureListItem.AdventureState.Excuted)
            return;
        this.ProgressBar.value = (float)(ServerTime.Now - this.Data.AdventureStartTime).TotalSeconds;
        TimeSpan timeSpan = new TimeSpan(0, 0, (int)((double)this.ProgressBar.maxValue - (double)this.ProgressBar.value));
        this.ProgressDurationText.text = string.Format("{0:00} : {1:00} : {2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        // The slider clamps at its maximum, so any elapsed time past the total lands here at the
        // maximum and ends the adventure.
        if ((double)this.ProgressBar.value < (double)this.ProgressBar.maxValue)
            return;
        this.CurrentState = AdventureListItem.AdventureState.AdventureEnd;
        this.DurationTime.gameObject.SetActive(false);
        this.ProgressBar.gameObject.SetActive(false);
        this.BtnText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_get_reward", string.Empty);
    }

    /// <summary>
    /// Handles a successful reward claim. The response must carry new_adventure with id and
    /// adventure_metadata_id whichever way its complete flag is set, while currency is optional.
    /// FinishedAdventure receives the finished adventure's id plus the ids of its replacement. The
    /// method then shows the reward dialog and posts AdventureEnd, which makes
    /// UIComponentAdventureTab rebuild its rows.
    /// </summary>
    public void OnSuccessGetReward(JSONObject json)
    {
        this.Data.SetFinish();
        if (json.ContainsKey("currency"))
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json["currency"].Obj);
        if (json.GetBoolean("complete"))
        {
            JSONObject jsonObject = json["new_adventure"].Obj;
            int adventureStartId = (int)jsonObject["id"].Number;
            int adventureMetaId = (int)jsonObject["adventure_metadata_id"].Number;
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.FinishedAdventure(this.Data.AdventureID, adventureStartId, adventureMetaId);
        }
        else
        {
            JSONObject jsonObject = json["new_adventure"].Obj;
            int adventureStartId = (int)jsonObject["id"].Number;
            int adventureMetaId = (int)jsonObject["adventure_metadata_id"].Number;
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.FinishedAdventure(this.Data.AdventureID, adventureStartId, adventureMetaId);
        }
        // The dialog title reuses this row's localized name together with its level.
        DialogDataAdventureReward dataAdventureReward = new DialogDataAdventureReward(json, this.AdventureName.text, this.Data.AdventureMetadataID);
        Singleton.Normal<DialogManager>.Instance.PushFirst(dataAdventureReward);
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AdventureEnd);
    }

    /// <summary>
    /// A failed request leaves the item in AdventureEnd, so the button can be pressed again.
    /// </summary>
    public void OnFailed(JSONObject json)
    {
    }

    /// <summary>
    /// The action follows CurrentState. ChangeState is passed to the dispatch dialog as a callback
    /// so the row can redraw itself after a dispatch.
    /// </summary>
    public void OnClickBtn()
    {
        switch (this.CurrentState)
        {
            case AdventureListItem.AdventureState.Excutable:
                DialogDataAdventureDispatch dataAdventureDispatch = new DialogDataAdventureDispatch(this.Data, this.ChangeState);
                Singleton.Normal<DialogManager>.Instance.PushFirst(dataAdventureDispatch);
                break;
            case AdventureListItem.AdventureState.Excuted:
                DialogDataAdventureInfo dataAdventureInfo = new DialogDataAdventureInfo(this.Data.AdventureID);
                Singleton.Normal<DialogManager>.Instance.PushFirst(dataAdventureInfo);
                break;
            case AdventureListItem.AdventureState.AdventureEnd:
                APIHelper.AdventureGetReward(this.Data.AdventureID, this.OnSuccessGetReward, this.OnFailed);
                break;
        }
    }
}
