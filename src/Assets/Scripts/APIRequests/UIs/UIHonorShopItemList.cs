/*
 * One honor shop entry. Initialize loads the shop row for an id and fills name, icon, cost and
 * event tag. It also lays out the icon according to the reward type. The buy button is enabled
 * only while the player's HonorCoin covers the cost, and this is rechecked on every PlayerProperty
 * notification subscribed in Awake. Buying checks inventory space for one item, asks for cost
 * confirmation, and then sends the purchase. A successful purchase updates currency, shows the
 * rewards and records the purchase in player data.
 */
using Boomlagoon.JSON;
using DataStructs;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIHonorShopItemList : MonoBehaviour
{
	public Image ItemIcon;
	public Image RewardTypeIcon;
	public Text GradeText;
	public Text Name;
	public Text Cost;
	public Button ShopItemBuyButton;
	public Text RewardAmountText;
	public Sprite HeroSoulStoneIcon;
	public Sprite EquipmentGradeIcon;
	public EventTagController EventTag;
	/// <summary>
	/// Stays 0 until Initialize runs; CheckHonorCoin uses that to skip rows whose _data is not
	/// loaded yet.
	/// </summary>
	private int _id;
	private CSVData.HonorShopItemData _data;
	private void Awake()
	{
		Font uistringFont = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
		this.GradeText.font = uistringFont;
		this.Name.font = uistringFont;
		this.Cost.font = uistringFont;
		this.RewardAmountText.font = uistringFont;
		// Subscribing in Awake means coin notifications can arrive before Initialize.
		Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.PlayerProperty, this.CheckHonorCoin);
	}
	public void Initialize(int id)
	{
		this._id = id;
		this._data = Singleton.Normal<CSVData>.Instance.GetHonorShopItemData(id);
		this.Name.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(this._data.Name, string.Empty);
		this.ItemIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(this._data.IconResource);
		this.Cost.text = this._data.Cost.ToString();
		// For example, 300 coins against a cost of 500 leaves the button disabled.
		this.ShopItemBuyButton.interactable = (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.HonorCoin >= this._data.Cost);
		this.EventTag.SetEventTag(EventManager.KIND_OF_EVENT.HONOR_SHOP, id);
		this.PolisingItemIcon(this._data.Rewardtype);
	}
	private void PolisingItemIcon(RewardStruct.RewardType type)
	{
		// Only a positive amount is shown, and 0 or less leaves the label empty.
		if (this._data.RewardAmount > 0)
		{
			this.GradeText.text = this._data.RewardAmount.ToString();
		}
		else
		{
			this.GradeText.text = string.Empty;
		}
		switch (type)
		{
		// Soul stone icons sit on a bottom-centre anchor at triple native size, so a 40x40 sprite
		// becomes 120x120, with the soul stone badge shown.
		case RewardStruct.RewardType.HERO_SOUL_STONE:
		{
			this.RewardTypeIcon.gameObject.SetActive(true);
			this.RewardTypeIcon.sprite = this.HeroSoulStoneIcon;
			this.ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0f);
			this.ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0f);
			this.ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0f);
			this.ItemIcon.rectTransform.localScale = new Vector2(1f, 1f);
			this.ItemIcon.SetNativeSize();
			this.ItemIcon.rectTransform.sizeDelta *= 3f;
			this.RewardAmountText.alignment = TextAnchor.MiddleRight;
			this.RewardAmountText.color = Color.white;
			break;
		}
		// Group soul stones use a centre anchor with scale 1.5 and no type badge.
		case RewardStruct.RewardType.GROUP_SOUL_STONE:
		{
			this.RewardTypeIcon.gameObject.SetActive(false);
			this.ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.localScale = new Vector2(1.5f, 1.5f);
			this.ItemIcon.SetNativeSize();
			this.RewardAmountText.alignment = TextAnchor.MiddleRight;
			this.RewardAmountText.color = Color.white;
			break;
		}
		// Equipment shows the grade badge and a left-aligned yellow amount.
		case RewardStruct.RewardType.EQUIPMENTS:
		{
			this.RewardTypeIcon.gameObject.SetActive(true);
			this.RewardTypeIcon.sprite = this.EquipmentGradeIcon;
			this.ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.localScale = new Vector2(1f, 1f);
			this.ItemIcon.SetNativeSize();
			this.RewardAmountText.alignment = TextAnchor.MiddleLeft;
			this.RewardAmountText.color = Color.yellow;
			break;
		}
		case RewardStruct.RewardType.MATERIALS:
		case RewardStruct.RewardType.CONSUMABLES:
		{
			this.RewardTypeIcon.gameObject.SetActive(false);
			this.ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.localScale = new Vector2(1f, 1f);
			this.ItemIcon.SetNativeSize();
			this.RewardAmountText.alignment = TextAnchor.MiddleRight;
			this.RewardAmountText.color = Color.white;
			break;
		}
		// Unlisted reward types get a fixed 114x114 size instead of the sprite's native size.
		default:
			this.RewardTypeIcon.gameObject.SetActive(false);
			this.ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			this.ItemIcon.rectTransform.localScale = new Vector2(1f, 1f);
			this.ItemIcon.rectTransform.sizeDelta = new Vector2(114f, 114f);
			this.RewardAmountText.alignment = TextAnchor.MiddleRight;
			this.RewardAmountText.color = Color.white;
			break;
		}
	}
	public void OnClickBuyButton()
	{
		// Requires room for one item, and otherwise shows a fade alert for 1.5 seconds and stops.
		if (!InventoryService.CheckReqCapacity(1, null))
		{
			Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataFadeAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("not_enough_inventory_one", string.Empty), null, 1.5f));
			return;
		}
		string @string = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_honor_shop_buy", string.Empty);
		// The message is the cost followed by the localized suffix in brackets, so a cost of 500
		// gives "[500" plus the suffix plus "]".
		string msg = string.Format("[{0}{1}]", this._data.Cost.ToString(), Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_honor_shop_buy_item", string.Empty));
		// The purchase request is sent only from the confirm callback.
		DialogData dialogData = new DialogDataConfirmCost(@string, msg, COST_TYPE.HONOR_COIN, this._data.Cost, this.ConfirmButtonCallback, null);
		Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
	}
	private void ConfirmButtonCallback()
	{
		APIHelper.HonorShopBuy(this._id, this.OnSuccessBuyhonorShopItem, this.OnFailedBuyHonorShopItem);
	}
	public void OnSuccessBuyhonorShopItem(JSONObject json)
	{
		// The currency block is optional and applied only when present, while "result" is read
		// unconditionally.
		if (json.ContainsKey("currency"))
		{
			Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay(json["currency"].Obj);
		}
		List<RewardStruct> reward = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(json["result"].Obj);
		if (reward != null)
		{
			DialogData dialogData = new DialogDataReward("honor_shop_bought", reward.ToArray(), 10f, DialogDataReward.Effect.NONE);
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
		}
		// The purchase is recorded even when no reward list comes back.
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.BuyHonorShopItem();
	}
	public void OnFailedBuyHonorShopItem(JSONObject json)
	{
	}
	public void CheckHonorCoin()
	{
		if (this._id != 0)
		{
			// Repeats the coin check from Initialize so the button follows balance changes.
			this.ShopItemBuyButton.interactable = (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.HonorCoin >= this._data.Cost);
		}
	}
}
