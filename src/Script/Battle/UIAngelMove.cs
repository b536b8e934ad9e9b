using System.Collections;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The angel that now and then flies across the battle (on the object tagged "Angel"). Tapping it offers its reward for watching an advertisement;
/// the reward comes from the server (angel-reward). It leaves when it reaches the other side, when tapped, or when the battle changes.
/// </summary>
public class UIAngelMove : MonoBehaviour
{
	// The angel crosses from -MoveRangeX to +MoveRangeX (the canvas' units) in MoveDuration seconds.
	private const float MoveDuration = 15f;
	private const float MoveRangeX = 400f;

	public Button AngelButton;

	private CSVData.ANGEL_REWARD_TYPE _rewardType;
	private Coroutine _moveRoutine;

	public void Initialize()
	{
		// Clearing first keeps repeated Initialize calls from adding a second click handler.
		AngelButton.onClick.RemoveAllListeners();
		AngelButton.onClick.AddListener(OnClickAngel);
		FlyAway();
	}

	/// <summary>The angel starts crossing, carrying that reward.</summary>
	public void StartAngelMove(CSVData.ANGEL_REWARD_TYPE rewardType)
	{
		// A new crossing restarts from the left and replaces the reward of any crossing under way.
		FlyAway();

		_rewardType = rewardType;
		AngelButton.gameObject.SetActive(true);
		_moveRoutine = StartCoroutine(Move());
	}

	/// <summary>The angel leaves the screen (if it is there).</summary>
	public void FlyAway()
	{
		if (_moveRoutine != null)
		{
			StopCoroutine(_moveRoutine);
			_moveRoutine = null;
		}
		AngelButton.gameObject.SetActive(false);
	}

	public void OnClickAngel()
	{
		UISoundController.Play(UISoundType.Button);
		// Hidden before the dialog, so the angel cannot be tapped twice for one crossing.
		FlyAway();

		// Copied so the callbacks keep this reward even if a new crossing changes _rewardType
		// before the advertisement ends.
		CSVData.ANGEL_REWARD_TYPE rewardType = _rewardType;
		DialogDataAngelRewardAdvertisement dialogData = new DialogDataAngelRewardAdvertisement(rewardType, () =>
		{
			Singleton.Normal<AdvertisementManager>.Instance.ShowShopItemRewardedAds(CSVData.ShopItemData.AD_TYPE.AD, () =>
			{
				// The reward is asked for only after the advertisement's success callback. The
				// type's name, lower-cased, is the key sent.
				APIHelper.AngelReward(rewardType.ToString().ToLower(), OnSuccessAngelReward, null);
			}, null);
		}, () => { });
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
	}

	private void OnSuccessAngelReward(JSONObject json)
	{
		if (json.ContainsKey("currency"))
		{
			Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json.GetObject("currency"));
		}

		RewardStruct[] rewards = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(json.GetObject("result")).ToArray();
		Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataReward("angel_reward_ad_title", rewards, ConstantValue.MailRewardShowingTime));
	}

	private IEnumerator Move()
	{
		Transform angel = AngelButton.transform;
		float elapsed = 0f;
		while (elapsed < MoveDuration)
		{
			// Time is added after the yield, so the first frame sits at -400. At 7.5 s the angel
			// is at x = 0.
			angel.localPosition = new Vector3(Mathf.Lerp(-MoveRangeX, MoveRangeX, elapsed / MoveDuration), angel.localPosition.y, angel.localPosition.z);
			yield return null;
			elapsed += Time.deltaTime;
		}

		// Cleared so a later FlyAway does not stop a finished coroutine.
		_moveRoutine = null;
		AngelButton.gameObject.SetActive(false);
	}
}
