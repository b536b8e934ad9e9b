/*
 * Shows the player's recommender code, the current recommended count, and a row of reward slots
 * marked as reached or not. Awake creates the Android plugin class handle and gathers the slots.
 * Start localizes the fixed labels. Build reads the code and the count from
 * PlayerData.EventArguments. The copy button passes the displayed code to the plugin's static
 * CopyToClipboard method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerShowRecommenderCode : DialogController
{
    public Text TitleText;
    public Text RecommenderCodeText;
    public Text RecommenderCodeTitleText;
    public Text RecommenderDescText;
    public Text CurrentRecommendedCountText;
    public Text CopyToClipboardText;

    public RecommendedRewardSlot[] RewardSlots;

    /// <summary>
    /// Handle to the plugin's MainActivity class, used only by the copy-to-clipboard button.
    /// </summary>
    AndroidJavaClass ignitePlugin;

    protected override void Awake()
    {
        base.Awake();
        ignitePlugin = new AndroidJavaClass("com.ignite.igniteplugin.MainActivity");
        RewardSlots = transform.GetComponentsInChildren<RecommendedRewardSlot>();

    }

    protected override void Start()
    {
        base.Start();
        TitleText.text = LanguageManagerExtension.ToLocalized("str_show_recommeneder_reward_title");
        RecommenderCodeTitleText.text = LanguageManagerExtension.ToLocalized("str_recommender_code");
        RecommenderDescText.text = LanguageManagerExtension.ToLocalized("str_recommender_reward_desc");
        CopyToClipboardText.text = LanguageManagerExtension.ToLocalized("str_copy_to_clipboard");
    }

    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.ShowRecommenderCode)
            return;

        // EventArguments[0] holds the code string and [1] holds the count.
        RecommenderCodeText.text = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.EventArguments[0];
        // Convert.ToInt32 returns 0 for null and throws for text that is not numeric.
        var currentCount = Convert.ToInt32(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.EventArguments[1]);
        CurrentRecommendedCountText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_recommended_count_with_max"), currentCount);

        var rewards = new List<KeyValuePair<int, CSVData.RecommenderRewardData>>(Singleton.Normal<CSVData>.Instance.RecommenderRewardDatas);

        // Gathers the slots again if they have not been filled yet.
        if (RewardSlots == null)
            RewardSlots = transform.GetComponentsInChildren<RecommendedRewardSlot>();

        // Reward i counts as reached when i is less than currentCount: with a count of 2, slots 0
        // and 1 get true and the rest get false. Rewards take the order in which
        // RecommenderRewardDatas enumerates its pairs.
        for(int i = 0; i < rewards.Count; ++i)
        {
            if (i < currentCount)
                RewardSlots[i].SetData(i, true, rewards[i]);
            else
                RewardSlots[i].SetData(i, false, rewards[i]);
        }
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ShowRecommenderCode);
    }

    public void OnClickCopyToClipBoard()
    {
        UISoundController.Play(UISoundType.Button);
        // Copies the code as currently displayed, so Build must have run first.
        ignitePlugin.CallStatic("CopyToClipboard", RecommenderCodeText.text);
    }
}
