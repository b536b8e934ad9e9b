/*
 * Renders one daily dungeon quest row: a localized name and description, a reward list built from
 * the quest's reward table entry, and a progress bar measured against today's dungeon counters in
 * the player data. The bar caps at full, and the clear panel shows once progress reaches the
 * target.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class DungeonQuestListItem : MonoBehaviour
{
    public Text QuestName;

    public Text DescriptionText;

    public Slider QuestProgressBar;

    public Transform RewardPairPanel;
    public UiRewardValuePair RewardPairPrefab;

    public GameObject ClearPanel;

    public void Start()
    {
        QuestName.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        DescriptionText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
    }

    public void UpdateByData(KeyValuePair<int, CSVData.DungeonAchievementData> data)
    {
        QuestName.text = data.Value.StrName.ToLocalized();
        // The description is a format string whose {0} is filled with the quest's target value.
        DescriptionText.text = string.Format(data.Value.StrDescription.ToLocalized(), data.Value.Value);

        // 슬롯에 보상 정보 설정
        CSVData.RewardData rewardDatas = Singleton.Normal<CSVData>.Instance.GetRewardData(data.Value.RewardName);

        // One reward item is made per entry in the reward data's Name array, and Type and Amount
        // are read at the same index.
        UiHelper.GenerateListItemByActivating<UiRewardValuePair>(RewardPairPrefab.gameObject, RewardPairPanel,
            rewardDatas.Name.Length, (item, idx) =>
            {
                COST_TYPE costType = EnumUtility.Parse<COST_TYPE>(rewardDatas.Type[idx]);

                double value = 0d;
                // Ancient coin rewards get a bonus from the player's AncientSeal premium value:
                // the amount times the ratio from Pct2Ratio, passed through CeilingAll, then added
                // to the base amount.
                if (costType == COST_TYPE.ANCIENT_COIN)
                {
                    double sealIncRatio = MathExt.Pct2Ratio(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.AncientSeal));
                    double sealIncreaseValue = rewardDatas.Amount[idx] * sealIncRatio;

                    value = rewardDatas.Amount[idx] + sealIncreaseValue.CeilingAll();
                }
                else
                    value = rewardDatas.Amount[idx];

                item.Display(costType, value);
            });

        var val = data.Value.Value;
        // Quest types other than step and enter leave progress at 0.
        var progressAmount = 0f;
        if (data.Value.Type == "step")
        {
            // Step quests count TodaysDungeonStep minus one, so with step 4 and a target of 3
            // progress is 3/3 and the row shows as cleared.
            progressAmount = ((float)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.TodaysDungeonStep - 1) / val;
        }
        else if (data.Value.Type == "enter")
        {
            // Enter quests divide today's enter count by the target, so 1 of 2 half-fills the bar.
            progressAmount = (float)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.TodaysDungeonEnterCount / val;
        }
        // UI에 진행상황 표시하기
        if (progressAmount >= 1)
        {
            QuestProgressBar.value = 1;
            ClearPanel.SetActive(true);
        }
        else
        {
            QuestProgressBar.value = progressAmount;
            ClearPanel.SetActive(false);
        }
    }
}
