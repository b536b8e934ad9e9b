/*
 * Fills one day cell of the daily reward list. Start applies the language fonts, and SetData shows
 * the day label, the reward sprite at native size, the amount and the panels for that day's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardListItem : MonoBehaviour
{
	public enum DAY
	{
		RECEIVED,
		PAST,
		TODAY,
		FUTURE
	}

	public Text DayCountText;

	public Image DailyRewardImage;

	public Text DailyRewardAmountText;

	public GameObject RewardedItemPanel;

	public GameObject TodaysRewardEdgePanel;

	private void Start()
	{
		DayCountText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		DailyRewardAmountText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
	}

	public void SetData(string dayStr, DAY day, string imageResourcePath, int amount)
	{
		DayCountText.text = dayStr;
		DailyRewardImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(imageResourcePath);
		DailyRewardImage.SetNativeSize();
		DailyRewardAmountText.text = amount.ToString();
		// Past, received and today show the rewarded panel, but only received and today also show
		// its check image, and only today shows the edge. Future days hide the rewarded panel
		// entirely.
		RewardedItemPanel.SetActive(day != DAY.FUTURE);
		RewardedItemPanel.transform.Find("CheckImage").gameObject.SetActive(day == DAY.RECEIVED || day == DAY.TODAY);
		TodaysRewardEdgePanel.SetActive(day == DAY.TODAY);
	}
}
