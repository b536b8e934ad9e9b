/*
 * Drives one row of the in-game shop list: it shows a shop item's name, description, icon and
 * price, and runs its purchase flow for the cost types advertisement, ad-CPI, cash and gem.
 * Initialize caches the ShopItem and fills the texts, then calls ClearShopViewAndControl,
 * InitWorkWithCostType and InitWorkWithItemType in that order to lay out the cost area and
 * item-specific controls. OnClickPurchaseButton branches on the same cost type into dialogs, ad
 * playback or store purchases, and each successful server purchase ends in PurchaseItem, which
 * grants rewards and refreshes the row. Update ticks the ad cooldown and the monthly-subscription
 * countdown, both keyed off ServerTime.Now. The cached item, _adState and _adStartTime are shared
 * by all of these paths.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Singleton;

public class UIShopItemList : MonoBehaviour {
	/// <summary>
	/// Serialized UI references assigned in the inspector; NormalInfoSet and PremiumInfoSet are
	/// alternative price layouts, toggled so that one of them is visible.
	/// </summary>
	public UnityEngine.UI.Text ShopItemName;
	public UnityEngine.UI.Text ShopItemDescriptionText;
	public UnityEngine.UI.Text ShopItemCost;
	public UnityEngine.UI.Image ShopItemCostTypeImage;
	public UnityEngine.UI.Image ShopItemIconImage;
	public UnityEngine.UI.Image PremiumShopCostTypeImage;
	public UnityEngine.UI.Text PremiumShopCostText;
	public UnityEngine.UI.Text PremiumShopPropertyText;
	public UnityEngine.GameObject PremiumInfoSet;
	public UnityEngine.GameObject NormalInfoSet;
	public UnityEngine.GameObject ADGetRewardEffect;
	public UnityEngine.UI.Button PurchaseButton;
	public UnityEngine.RectTransform TopMargin;
	public UnityEngine.RectTransform BottomMargin;
	public EventTagController EventTag;

	/// <summary>
	/// Sprites swapped into the cost-type images depending on whether the item costs gems, cash or
	/// an ad view.
	/// </summary>
	[SerializeField] Sprite CostTypeGemSprite, CostTypeCashSprite, CostTypeADSprite;
	[SerializeField] UiShopFeatureFrame FeatureFrame;
	[SerializeField] Text IconText;
	[SerializeField] Button IconButton;

	/// <summary>
	/// Benefit event info for this item, fetched again on each Initialize.
	/// </summary>
	EventManager.BenefitEventWithInfo.Info eventInfo;
	/// <summary>
	/// Item currently shown; every property and handler reads TableData through it, so it must be
	/// set by Initialize before any click or Update work.
	/// </summary>
	ShopItem _itemDataCache;
	/// <summary>
	/// Moment the ad cooldown started, either parsed from saved player data or set to
	/// ServerTime.Now after an ad reward.
	/// </summary>
	System.DateTime _adStartTime;
	/// <summary>
	/// Ad state machine: AD_READY to AD_REWARD_READY after watching, AD_ONCOOL after the reward is
	/// claimed, and back to AD_READY when Update sees the cooldown elapse.
	/// </summary>
	AD_STATE _adState;

	/// <summary>
	/// Store price string from the table cost, with no event adjustment applied, unlike Cost below.
	/// </summary>
	string CashCost {
		get {
			if (_itemDataCache.TableData == null)
				return string.Empty;

			var num = _itemDataCache.TableData.Cost;
			return num.ToLocalPrice();
		}
	}
	/// <summary>
	/// Gem price after EventManager applies any cash-shop benefit event for this item id, with the
	/// table cost as the base; returns 0 without table data.
	/// </summary>
	double Cost {
		get {
			if (_itemDataCache.TableData == null)
				return 0.0;

			return Normal<EventManager>.Instance.GetCost (EventManager.KIND_OF_EVENT.CASH_SHOP, _itemDataCache.Id, _itemDataCache.TableData.Cost);
		}
	}

	/// <summary>
	/// Name shown on the row, chosen by priority: a non-empty event title first, then a non-empty
	/// title saved in the player's ShopInfoes for this id, then the localized table name.
	/// </summary>
	string Title {
		get {
			if (_itemDataCache.TableData == null)
				return string.Empty;


			var eventInfo = Normal<EventManager>.Instance.GetBenefitEventInfo (EventManager.KIND_OF_EVENT.CASH_SHOP, _itemDataCache.Id);
			if (eventInfo != null && !string.IsNullOrEmpty (eventInfo.Title)) {
				return eventInfo.Title;
			} else {
				// No per-player shop info for this id, so only the table name is left.
				if (!MonoBehaviour<MainGameManager>.Instance.PlayerData.ShopInfoes.ContainsKey (_itemDataCache.Id)) {
					return _itemDataCache.TableData.Name.ToLocalized ();
				}
				var eventTitle = string.IsNullOrEmpty (MonoBehaviour<MainGameManager>.Instance.PlayerData.ShopInfoes [_itemDataCache.Id].Title) 
					? _itemDataCache.TableData.Name.ToLocalized () 
					: MonoBehaviour<MainGameManager>.Instance.PlayerData.ShopInfoes [_itemDataCache.Id].Title;
				return eventTitle;
			}
		}
	}

	/// <summary>
	/// Description chosen with the same priority as Title: event description, then the player's
	/// ShopInfoes description, then the localized table description.
	/// </summary>
	string Desc {
		get {
			if (_itemDataCache.TableData == null)
				return string.Empty;

			
			var eventInfo = Normal<EventManager>.Instance.GetBenefitEventInfo (EventManager.KIND_OF_EVENT.CASH_SHOP, _itemDataCache.Id);
			if (eventInfo != null && !string.IsNullOrEmpty (eventInfo.Desc)) { 
				return eventInfo.Desc;
			} else {
				if (!MonoBehaviour<MainGameManager>.Instance.PlayerData.ShopInfoes.ContainsKey (_itemDataCache.Id)) {
					return _itemDataCache.TableData.Description.ToLocalized ();

				} 
				return string.IsNullOrEmpty (MonoBehaviour<MainGameManager>.Instance.PlayerData.ShopInfoes[_itemDataCache.Id].Desc) 
					? _itemDataCache.TableData.Description.ToLocalized ()  
					: MonoBehaviour<MainGameManager>.Instance.PlayerData.ShopInfoes[_itemDataCache.Id].Desc;

			}
		}
	}

	/// <summary>
	/// Applies the current language's UI font to every text this row writes, so localized strings
	/// render with the right glyphs.
	/// </summary>
	public void Start () {
		Font font = Normal<LanguageManager>.Instance.GetUIStringFont ();

		PremiumShopPropertyText.font = font ;
		PremiumShopCostText.font = font ;
		ShopItemCost.font = font ;
		ShopItemDescriptionText.font = font ;
		ShopItemName.font = font ;
	}

	/// <summary>
	/// Resets and redraws the row for a shop item; PurchaseItem calls it again after a stepped item
	/// advances, so it has to be repeatable on the same instance.
	/// </summary>
	public void Initialize(ShopItem shopItem) {
		_itemDataCache = shopItem;

		// With no item, the row is left in a clickable ad-ready state and no other UI is touched.
		if (_itemDataCache == null) {
			_adState = AD_STATE.AD_READY;
			PurchaseButton.interactable = true;
			return;
		}

		eventInfo = Normal<EventManager>.Instance.GetBenefitEventInfo (EventManager.KIND_OF_EVENT.CASH_SHOP, shopItem.Id);

		// Monthly subscriptions are moved to the top of their parent's children, so they render
		// first in the list.
		if (_itemDataCache.TableData.ItemType == CSVData.ShopItemData.Type.MONTHLY_SUBSCRIBE)
			gameObject.transform.SetAsFirstSibling ();

		ShopItemName.text = Title;
		ShopItemDescriptionText.text = Desc;
		ShopItemIconImage.sprite = MonoBehaviour<BundleManager>.Instance.GetResource<Sprite> (BundleManager.BundleType.images, "shop_icon", _itemDataCache.TableData.ImageSrc);
		EventTag.SetEventTag (EventManager.KIND_OF_EVENT.CASH_SHOP, shopItem.Id);

		// Clearing comes before the type-specific setup because InitWorkWithItemType adds a click
		// listener; without the reset, each re-Initialize would stack another listener.
		ClearShopViewAndControl ();
		InitWorkWithCostType (_itemDataCache.TableData.CostType);
		InitWorkWithItemType (_itemDataCache.TableData.ItemType);

		FeatureFrame.SetFrame (_itemDataCache.FeatureType);
	}
    /// <summary>
    /// Removes the icon button's listeners and blanks its label so a reused row keeps no previous
    /// item's toggle.
    /// </summary>
    private void ClearShopViewAndControl() {
        IconButton.onClick.RemoveAllListeners();
        IconText.text = string.Empty;
    }

    /// <summary>
    /// Configures the price area for the cost type; for gem items this branch also handles the
    /// stepped premium layout and the MAX state.
    /// </summary>
    private void InitWorkWithCostType(CSVData.ShopItemData.AD_TYPE costType) {
        switch (costType) {
            case CSVData.ShopItemData.AD_TYPE.AD:
                PremiumInfoSet.SetActive(false);
                NormalInfoSet.SetActive(true);
                EventTag.gameObject.SetActive(false);
                ShopItemCostTypeImage.sprite = CostTypeADSprite;

                // The ad state and start time are stored per item group in player data, so rows
                // sharing a group share one cooldown.
                _adState = MonoBehaviour<MainGameManager>.Instance.PlayerData.GetADState(_itemDataCache.TableData.ItemGroup);

                string adStartedTime = MonoBehaviour<MainGameManager>.Instance.PlayerData.GetADStartedTime(_itemDataCache.TableData.ItemGroup);

                if (_adState == AD_STATE.AD_READY) {
                    PurchaseButton.interactable = true;
                    ShopItemCost.text = Normal<LanguageManager>.Instance.ConvertStringInLanguage("show_advertisement", string.Empty);
                } else {
                    if (_adState == AD_STATE.AD_REWARD_READY) {
                        PurchaseButton.interactable = true;
                        ShopItemCost.text = Normal<LanguageManager>.Instance.ConvertStringInLanguage("adventure_get_reward", string.Empty);
                        ADGetRewardEffect.SetActive(true);
                    } else {
                        // Cooling down: the saved start time string is parsed and compared with
                        // server time to decide whether the cooldown has already run out while the
                        // shop was closed.
                        _adStartTime = System.DateTime.Parse(adStartedTime);

                        System.TimeSpan elapasedTime = ServerTime.Now - _adStartTime;

                        if (elapasedTime.TotalSeconds > ConstantValue.CashShopAdCoolTime) {
                            PurchaseButton.interactable = true;
                            _adState = AD_STATE.AD_READY;
                            ShopItemCost.text = Normal<LanguageManager>.Instance.ConvertStringInLanguage("show_advertisement", string.Empty);
                        } else {
                            PurchaseButton.interactable = false;
                            _adState = AD_STATE.AD_ONCOOL;
                            ShopItemCost.text = string.Empty;

                            // Remaining seconds shown as mm : ss; with a cooldown of 600 and 125
                            // seconds elapsed, 475 remains and shows 07 : 55. Whole hours are
                            // dropped by the modulo 60 on minutes.
                            int currentShopCoolTime = ConstantValue.CashShopAdCoolTime - (int)elapasedTime.TotalSeconds;
                            int displayedMinutes = (currentShopCoolTime / 60) % 60;
                            int displayedSeconds = currentShopCoolTime % 60;

                            ShopItemCost.text = string.Format("{0} : {1}", displayedMinutes.ToString("D2"), displayedSeconds.ToString("D2"));
                        }
                    }
                }

                // For the ad-gold group the description is a format string filled with gold earned
                // per minute times the first reward amount, e.g. an amount of 30 gives thirty
                // minutes of gold.
                if (_itemDataCache.TableData.ItemGroup == ConstantValue.CashShopADGoldGroupName) {
                    double getGold = Calculator.EarnGoldPerMinute() * Normal<CSVData>.Instance.GetRewardData(_itemDataCache.TableData.RewardName).Amount[0];
                    ShopItemDescriptionText.text = string.Format(Normal<LanguageManager>.Instance.ConvertStringInLanguage(_itemDataCache.TableData.Description, string.Empty), getGold.BigNumberToString());
                }

                break;
            // Ad-CPI rows are always clickable at setup; readiness is checked only when clicked,
            // in OnClickAdCpi.
            case CSVData.ShopItemData.AD_TYPE.AD_CPI:
                PremiumInfoSet.SetActive(false);
                NormalInfoSet.SetActive(true);
                EventTag.gameObject.SetActive(false);

                ShopItemCostTypeImage.sprite = CostTypeADSprite;
                PurchaseButton.interactable = true;
                ShopItemCost.text = "show_advertisement".ToLocalized();
                break;
            case CSVData.ShopItemData.AD_TYPE.CASH:
                PremiumInfoSet.SetActive(false);
                NormalInfoSet.SetActive(true);
                EventTag.gameObject.SetActive(false);

                // Cash prices show the localized store price and hide the cost-type icon.
                ShopItemCost.text = CashCost;
                ShopItemCostTypeImage.sprite = CostTypeCashSprite;
                ShopItemCostTypeImage.gameObject.SetActive(false);
                PurchaseButton.interactable = true;
                break;
            // Gem items keep the event tag visible, unlike the other cost types, which hide it.
            case CSVData.ShopItemData.AD_TYPE.GEM:
                PremiumInfoSet.SetActive(false);
                NormalInfoSet.SetActive(true);

                ShopItemCostTypeImage.sprite = CostTypeGemSprite;
                ShopItemCost.text = Cost.ToString();

                // Gem-to-gold items get the same gold-per-minute description formula as the
                // ad-gold group.
                if (_itemDataCache.TableData.ItemGroup == ConstantValue.CashShopGemToGoldGroupName) {
                    double getGold = Calculator.EarnGoldPerMinute() * (float)Normal<CSVData>.Instance.GetRewardData(_itemDataCache.TableData.RewardName).Amount[0];
                    ShopItemDescriptionText.text = string.Format(Normal<LanguageManager>.Instance.ConvertStringInLanguage(_itemDataCache.TableData.Description, string.Empty), getGold.BigNumberToString());
                }

                // Stepped items either show a disabled MAX state at the last step or switch to the
                // premium layout with the next upgrade price and its button text.
                if (_itemDataCache.TableData.ItemType == CSVData.ShopItemData.Type.STEPPED) {
                    if (_itemDataCache.TableData.Ismax) {
                        PremiumInfoSet.SetActive(false);
                        NormalInfoSet.SetActive(true);
                        ShopItemCostTypeImage.gameObject.SetActive(false);
                        ShopItemCost.text = "MAX";
                        // Greys out the MAX label to about 35 percent opacity.
                        ShopItemCost.color = new Color(1f, 1f, 1f, 0.3529412f);
                        PurchaseButton.interactable = false;
                    } else {
                        PremiumInfoSet.SetActive(true);
                        NormalInfoSet.SetActive(false);

                        PremiumShopCostTypeImage.sprite = CostTypeGemSprite;
                        PremiumShopCostText.text = Cost.ToString();
                        PremiumShopPropertyText.text = Normal<LanguageManager>.Instance.ConvertStringInLanguage(_itemDataCache.TableData.BtnUpgradeText, string.Empty);

                        PurchaseButton.interactable = true;
                    }
                }   
                break;
        }
    }

	/// <summary>
	/// Adds item-type behaviour on top of the cost layout: locks an active monthly subscription and
	/// wires the on/off toggle for one stepped group.
	/// </summary>
	void InitWorkWithItemType(CSVData.ShopItemData.Type itemType) {
		switch (itemType) {
		case CSVData.ShopItemData.Type.MONTHLY_SUBSCRIBE:
			// An active period item means the subscription is already owned, so buying again is
			// blocked until Update sees it expire.
			if (MonoBehaviour<MainGameManager>.Instance.PlayerData.PeriodItems.ContainsKey(_itemDataCache.Id)) {
				PurchaseButton.interactable = false;
			} 
			break;
		case CSVData.ShopItemData.Type.STEPPED:
			// For this group the icon becomes a toggle whose state is whether the PlayerPrefs key
			// exists: present means OFF, absent means ON.
			if (_itemDataCache.TableData.ItemGroup == "necklace_of_memories") {
                IconButton.onClick.AddListener (() => {
                    if (PlayerPrefs.HasKey (ConstantValue.NecklaceOfMemoriesDisable)) {
                        PlayerPrefs.DeleteKey (ConstantValue.NecklaceOfMemoriesDisable);
                    } else {
                        PlayerPrefs.SetInt (ConstantValue.NecklaceOfMemoriesDisable, 0);
                    }

                    // Saved right away so the toggle survives an app exit.
                    PlayerPrefs.Save ();

                    IconText.text = PlayerPrefs.HasKey (ConstantValue.NecklaceOfMemoriesDisable) ? "OFF" : "ON";
                });					
                
                IconText.text = PlayerPrefs.HasKey (ConstantValue.NecklaceOfMemoriesDisable) ? "OFF" : "ON";
			}
			break;
		}
	}

	/// <summary>
	/// Sets the row's top and bottom margin widths by its position in the list: the first row gets
	/// the 6-wide top margin, the last gets the 6-wide bottom margin, and the other margins use
	/// -40.
	/// </summary>
	public void SetMargin(LIST_ITEM_POSITION position) {
		switch (position) {
		case LIST_ITEM_POSITION.TOP:
			TopMargin.sizeDelta = new UnityEngine.Vector2 (6f, 2f);
			BottomMargin.sizeDelta = new UnityEngine.Vector2 (-40f, 2f);
			break;
		case LIST_ITEM_POSITION.MIDDLE:
			TopMargin.sizeDelta = new UnityEngine.Vector2 (-40f, 2f);
			BottomMargin.sizeDelta = new UnityEngine.Vector2 (-40f, 2f);
			break;
		case LIST_ITEM_POSITION.BOTTOM:
			TopMargin.sizeDelta = new UnityEngine.Vector2 (-40f, 2f);
			BottomMargin.sizeDelta = new UnityEngine.Vector2 (6f, 2f);
			break;
		}
	}

	/// <summary>
	/// Routes a purchase click by cost type; each path either completes through a server or store
	/// callback or re-enables the button when the user backs out.
	/// </summary>
	public void OnClickPurchaseButton() {
		UISoundController.Play (UISoundType.Button);

		switch (_itemDataCache.TableData.CostType) {
		case CSVData.ShopItemData.AD_TYPE.AD:
			PurchaseButton.interactable = true;

			// Picks the ad network for the item group; the value set before the switch also covers
			// ad_gem and any unlisted group.
			AdvertisementManager.AD_TYPE adType = AdvertisementManager.AD_TYPE.UNITY_AD;
			switch (_itemDataCache.TableData.ItemGroup) {
			case "ad_gem":
				adType = AdvertisementManager.AD_TYPE.UNITY_AD;
				break;
			case "ad_gold":
				adType = AdvertisementManager.AD_TYPE.TAPJOY;
				break;
			case "buff_movespeed":
				adType = AdvertisementManager.AD_TYPE.ADCOLONY;
				break;
			}

			// Ready: plays a rewarded ad, and when it finishes ChangeToRewardReadyStateAfterVedio
			// claims the reward; the other callback re-enables the button.
			if (_adState == AD_STATE.AD_READY) {
				MonoBehaviour<Analytics>.Instance.SetAdRewardName (_itemDataCache.TableData.ItemGroup);
				Normal<AdvertisementManager>.Instance.ShowShopItemRewardedAds (CSVData.ShopItemData.AD_TYPE.AD, ChangeToRewardReadyStateAfterVedio, ()=> {
					PurchaseButton.interactable = true;
				}, adType);
			} else if (_adState == AD_STATE.AD_REWARD_READY) {
				_adStartTime = ServerTime.Now;

				int displayedMinutes = ConstantValue.CashShopAdCoolTime / 60;
				int displayedSeconds = ConstantValue.CashShopAdCoolTime % 60;

				ShopItemCost.text = string.Format ("{0} : {1}",
					displayedMinutes.ToString ("D2"),
					displayedSeconds.ToString ("D2"));

				APIHelper.CashShopBuy(_itemDataCache.Id, (Boomlagoon.JSON.JSONObject json) => {
					PurchaseItem (json, "str_advertisement_reward");

					MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveWatchVideoAd ();
				}, OnFailedBuyItem);
			}
			break;
		case CSVData.ShopItemData.AD_TYPE.AD_CPI:
			OnClickAdCpi ();
			break;
		case CSVData.ShopItemData.AD_TYPE.CASH:
			{
                // Special packages and monthly subscriptions go through the package info dialog,
                // which carries the price and background and reports success back.
                if (_itemDataCache.TableData.ItemGroup == "special_package" || _itemDataCache.TableData.ItemType == CSVData.ShopItemData.Type.MONTHLY_SUBSCRIBE) {
                    PurchaseButton.interactable = true;
                    var val = Normal<CSVData>.Instance.GetPacakgeItemData(_itemDataCache.Id);
                    var BackgroundName = MonoBehaviour<MainGameManager>.Instance.PlayerData.GetShopInfoWithImage(_itemDataCache.Id);

                    var dialog = new DialogDataPakageItemInfo(_itemDataCache.Id, _itemDataCache.TableData.RewardName, BackgroundName, CashCost, (bool success) => {
					    if (success) {
                            // On success, one-time and package rows are destroyed immediately and
                            // a monthly subscription is recorded as a period item.
                            switch (_itemDataCache.TableData.ItemType) {
                                case CSVData.ShopItemData.Type.ONE:
                                case CSVData.ShopItemData.Type.PACKAGE:
                                    DestroyImmediate(gameObject);
                                    break;
                                case CSVData.ShopItemData.Type.MONTHLY_SUBSCRIBE:
                                    MonoBehaviour<MainGameManager>.Instance.PlayerData.SetPeriodItem(_itemDataCache.Id);
                                    break;
                            }

						    MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveIapPurchase();
					    }
					});

					Normal<DialogManager>.Instance.PushFirst(dialog);
				} else {
					// Other cash items are bought directly through the store; a one-time item's
					// row is removed only when its PlayerPrefs purchase flag for this id reads 1,
					// and other types just re-enable the button.
					MonoBehaviour<Purchaser>.Instance.PurchaseItem(_itemDataCache.Id, (bool success) => {
						switch (_itemDataCache.TableData.ItemType) {
						case CSVData.ShopItemData.Type.ONE:
							//구매형 아이템 하나만 구매 가능한 상품이면
							if (PlayerPrefs.GetInt ("purchase_item_" + _itemDataCache.Id.ToString ()) == 1) { 							
								DestroyImmediate(gameObject);
							}
							break;
						default:
							PurchaseButton.interactable = true;
							break;
						}
						MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveIapPurchase();
					});
				}
			}
			break;
		case CSVData.ShopItemData.AD_TYPE.GEM:
			// Disabled first so repeated taps cannot open several dialogs; every exit below
			// re-enables it or leaves it to PurchaseItem.
			PurchaseButton.interactable = false;

			// Balance is checked against the event-adjusted Cost; the alert re-enables the button
			// when closed.
			if(MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem < Cost) {
				DialogDataAlert _dataAlert = new DialogDataAlert (string.Empty, Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_not_enough_gem", string.Empty), () => {
					PurchaseButton.interactable = true;
				});

				Normal<DialogManager>.Instance.PushFirst(_dataAlert);
				return;
			}
			// Roulette groups check free inventory space before confirming: 1 slot for roulette_1,
			// 9 for roulette_10 and 11 for roulette_11.
			switch(_itemDataCache.TableData.ItemGroup) {
				case "roulette_1": {
					if (!InventoryService.CheckReqCapacity(1)) { 					
						DialogDataFadeAlert _dialog = new DialogDataFadeAlert(Normal<LanguageManager>.Instance.ConvertStringInLanguage("not_enough_inventory_one", string.Empty), null, 1.5f);
						Normal<DialogManager>.Instance.PushFirst(_dialog);
						PurchaseButton.interactable = true;
					} else { 					
						DialogDataConfirmCost dataConfirm = new DialogDataConfirmCost(string.Empty, "[" + Normal<LanguageManager>.Instance.ConvertStringInLanguage(_itemDataCache.TableData.Name, string.Empty) + "]\n\n" + Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_really_buy_item", string.Empty),
							COST_TYPE.GEM, Cost, () =>
							{
								APIHelper.CashShopBuy(_itemDataCache.Id, (Boomlagoon.JSON.JSONObject json) =>
								{
									PurchaseItem(json, "reward_shop");
									
									MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveBuyShopItem();
								}, OnFailedBuyItem);
							},
							()=>
							{
								PurchaseButton.interactable = true;
							});
						Normal<DialogManager>.Instance.PushFirst(dataConfirm);
					}
					// Returns so the generic confirm dialog below is not opened as well.
					return;
				}

				case "roulette_10": {
					if (!InventoryService.CheckReqCapacity(9)) { 					
						DialogDataFadeAlert _dialog = new DialogDataFadeAlert("not_enough_inventory_nine".ToLocalized("인벤토리가 부족합니다.\\인벤토리에 9개 이상의 빈 공간이 필요합니다."), null, 1.5f);
						Normal<DialogManager>.Instance.PushFirst(_dialog);
						PurchaseButton.interactable = true;
					} else { 					
						DialogDataConfirmCost dataConfirm = new DialogDataConfirmCost(string.Empty, "[" + Normal<LanguageManager>.Instance.ConvertStringInLanguage(_itemDataCache.TableData.Name, string.Empty) + "]\n\n" + Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_really_buy_item", string.Empty),
							COST_TYPE.GEM, Cost, () =>
							{
								APIHelper.CashShopBuy(_itemDataCache.Id, (Boomlagoon.JSON.JSONObject json) =>
								{
									PurchaseItem(json, "reward_shop");
									
									MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveBuyShopItem();
								}, OnFailedBuyItem);
							},
							()=>
							{
								PurchaseButton.interactable = true;
							});
						Normal<DialogManager>.Instance.PushFirst(dataConfirm);
					}
					return;
				}

				case "roulette_11": {
					if (!InventoryService.CheckReqCapacity(11)) { 					
						DialogDataFadeAlert _dialog = new DialogDataFadeAlert("not_enough_inventory_eleven".ToLocalized("인벤토리가 부족합니다.\\인벤토리에 11개 이상의 빈 공간이 필요합니다."), null, 1.5f);
						Normal<DialogManager>.Instance.PushFirst(_dialog);
						PurchaseButton.interactable = true;
					} else { 					
						DialogDataConfirmCost dataConfirm = new DialogDataConfirmCost(string.Empty, "[" + Normal<LanguageManager>.Instance.ConvertStringInLanguage(_itemDataCache.TableData.Name, string.Empty) + "]\n\n" + Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_really_buy_item", string.Empty),
							COST_TYPE.GEM, Cost, () =>
							{
								APIHelper.CashShopBuy(_itemDataCache.Id, (Boomlagoon.JSON.JSONObject json) =>
								{
									PurchaseItem(json, "reward_shop");
									
									MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveBuyShopItem();
								}, OnFailedBuyItem);
							},
							()=>
							{
								PurchaseButton.interactable = true;
							});
						Normal<DialogManager>.Instance.PushFirst(dataConfirm);
					}
					return;
				}
			}
			string title = Normal<LanguageManager>.Instance.ConvertStringInLanguage(_itemDataCache.TableData.Name, string.Empty);
			// ADVANCE titles keep only the text before the first '<' and then drop its last
			// character, e.g. "Sword <tag>" becomes "Sword " and then "Sword".
			switch(_itemDataCache.TableData.FormType) {
				case CSVData.ShopItemData.FORM_TYPE.ADVANCE: {
					title = title.Split('<')[0];
					title = title.Remove(title.Length - 1, 1);
					}
				break;	
			}
			
			DialogDataConfirmCost confirmCost = new DialogDataConfirmCost(string.Empty, "[" + title + "]\n\n" + Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_really_buy_item", string.Empty),
				COST_TYPE.GEM, Cost, () => {
					APIHelper.CashShopBuy(_itemDataCache.Id, (Boomlagoon.JSON.JSONObject json) => {
						PurchaseItem(json, "reward_shop");
						
						MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveBuyShopItem();
					}, OnFailedBuyItem);
				},
				()=>
				{
					PurchaseButton.interactable = true;
				});
			Normal<DialogManager>.Instance.PushFirst(confirmCost);
			
			break;
		}
	}
    /// <summary>
    /// Per frame, counts down the ad cooldown and the monthly subscription; it does nothing until
    /// an item with table data is cached.
    /// </summary>
    private void Update() {
        if (_itemDataCache != null && _itemDataCache.TableData != null) {
            System.DateTime now = ServerTime.Now;

            switch (_itemDataCache.TableData.CostType) {
                case CSVData.ShopItemData.AD_TYPE.AD:
                    if (_adState == AD_STATE.AD_ONCOOL) {
                        System.TimeSpan _elapasedTime = now - _adStartTime;

                        if (_elapasedTime.TotalSeconds < ConstantValue.CashShopAdCoolTime) {
                            // Remaining whole seconds as a TimeSpan; 475 seconds gives
                            // TotalMinutes 7 and Seconds 55, shown as 07 : 55, and minutes are not
                            // wrapped at 60 here.
                            System.TimeSpan timeToTarget = new System.TimeSpan(0, 0, (int)(ConstantValue.CashShopAdCoolTime - _elapasedTime.TotalSeconds));

                            int displayedMinutes = (int)timeToTarget.TotalMinutes;
                            int displayedSeconds = timeToTarget.Seconds;

                            ShopItemCost.text = string.Format("{0} : {1}",
                                displayedMinutes.ToString("D2"),
                                displayedSeconds.ToString("D2"));
                        } else {
                            // Cooldown over: the row becomes clickable again and player data is
                            // told the group's cooldown finished.
                            PurchaseButton.interactable = true;
                            _adState = AD_STATE.AD_READY;

                            MonoBehaviour<MainGameManager>.Instance.PlayerData.FinishedADOnCool(_itemDataCache.TableData.ItemGroup);

                            ShopItemCost.text = Normal<LanguageManager>.Instance.ConvertStringInLanguage("show_advertisement", string.Empty);
                        }
                    }
                    break;
                case CSVData.ShopItemData.AD_TYPE.CASH:
                    if (_itemDataCache.TableData.ItemType == CSVData.ShopItemData.Type.MONTHLY_SUBSCRIBE) {
                        if (MonoBehaviour<MainGameManager>.Instance.PlayerData.PeriodItems.ContainsKey(_itemDataCache.Id)) {
                            // Still active: shows the remaining whole days in the localized
                            // format, so 3.7 days left displays as 3.
                            if (now < MonoBehaviour<MainGameManager>.Instance.PlayerData.PeriodItems[_itemDataCache.Id]) {
                                ShopItemCost.text = string.Format(Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_desc_button_monthly_subscribe", string.Empty), ((int)(MonoBehaviour<MainGameManager>.Instance.PlayerData.PeriodItems[_itemDataCache.Id] - now).TotalDays));
                            } else {
                                // Expired: the period item is removed and the normal price and
                                // colour return, making the subscription buyable again.
                                MonoBehaviour<MainGameManager>.Instance.PlayerData.PeriodItems.Remove(_itemDataCache.Id);
                                PurchaseButton.interactable = true;
                                ShopItemCost.color = Color.white;
                                ShopItemCost.text = CashCost;
                            }
                        }
                    }
                    break;
            }           
        }
    }

    /// <summary>
    /// Applies a successful server purchase: shows the rewards from json["result"], updates
    /// currencies when a "currency" object is present, then advances stepped items, starts the ad
    /// cooldown or logs the cash transaction, and finally broadcasts BuyShopItem.
    /// </summary>
    public void PurchaseItem(Boomlagoon.JSON.JSONObject json, string rewardReasonKey = "reward_shop") {
		PurchaseButton.interactable = true;
		ADGetRewardEffect.SetActive(false);

		var contents = json["result"].Obj;
		var reward = MonoBehaviour<MainGameManager>.Instance.GetReward (contents);
		if (reward != null) {			
			var dialog = new DialogDataReward(rewardReasonKey, reward.ToArray(), 0f, DialogDataReward.Effect.NONE);
			Normal<DialogManager>.Instance.PushFirst(dialog);
		}

		if (json.ContainsKey ("currency")) {
			MonoBehaviour<MainGameManager>.Instance.PlayerData.SetCurrencyLegacyWay (json.GetObject ("currency"));
		}

		// A stepped item that is not at its last step moves to the next Id and redraws through
		// Initialize; at the last step it locks into MAX.
		if (_itemDataCache.TableData.ItemType == CSVData.ShopItemData.Type.STEPPED) {
			if (!_itemDataCache.TableData.Ismax) {
				_itemDataCache.Id += 1;
				Initialize(_itemDataCache);
			} else {
				PremiumInfoSet.SetActive(false);
				NormalInfoSet.SetActive(true);
                ShopItemCostTypeImage.gameObject.SetActive(false);
				ShopItemCost.text = "MAX";
				PurchaseButton.interactable = false;
			}
		}

		// After an ad reward the row goes on cooldown; Update re-enables it once the cool time has
		// passed since _adStartTime.
		if (_itemDataCache.TableData.CostType == CSVData.ShopItemData.AD_TYPE.AD) {
			_adState = AD_STATE.AD_ONCOOL;
			PurchaseButton.interactable = false;

			MonoBehaviour<MainGameManager>.Instance.PlayerData.GetAdReward(_itemDataCache.TableData.ItemGroup);
		}

		if(_itemDataCache.TableData.CostType == CSVData.ShopItemData.AD_TYPE.CASH) {
			MonoBehaviour<Analytics>.Instance.Transaction (_itemDataCache.TableData);
		}

		Normal<NotificationCenter>.Instance.Notify (NotificationCenter.Subject.BuyShopItem);
	}

	public void OnFailedBuyItem(Boomlagoon.JSON.JSONObject json) {
	}

	/// <summary>
	/// Ad finished: records the view, moves to AD_REWARD_READY, starts the cooldown clock at the
	/// full length and immediately claims the reward, whose success path puts the row on cooldown.
	/// </summary>
	public void ChangeToRewardReadyStateAfterVedio() {
		MonoBehaviour<MainGameManager>.Instance.PlayerData.ShowAd(_itemDataCache.TableData.ItemGroup);

		_adState = AD_STATE.AD_REWARD_READY;

		ADGetRewardEffect.SetActive(true);
		_adStartTime = ServerTime.Now;

		int displayedMinutes = ConstantValue.CashShopAdCoolTime / 60;
		int displayedSeconds = ConstantValue.CashShopAdCoolTime % 60;

		ShopItemCost.text = string.Format("{0} : {1}",
			displayedMinutes.ToString("D2"),
			displayedSeconds.ToString("D2"));

		APIHelper.CashShopBuy(_itemDataCache.Id, (Boomlagoon.JSON.JSONObject json) => {
			PurchaseItem(json, "str_advertisement_reward");
		}, OnFailedBuyItem);
	}

	/// <summary>
	/// Ad-CPI click: with content ready, it is opened and both outcomes re-enable the button;
	/// otherwise a thread timer counts down from 5, writing 00:0N each tick, and restores the
	/// button and label when the count hits zero.
	/// </summary>
	void OnClickAdCpi() {
		PurchaseButton.interactable = false;

		if (!Normal<AdvertisementManager>.Instance.tapjoyCpi.contentIsReadyForPlacement) {
			int currentThreadMs = 5;
			Timer checkReady = null;
			// First tick after one second, then every six seconds; the timer disposes itself on
			// the last tick.
			checkReady = new Timer(obj => {
				currentThreadMs--;

				if (currentThreadMs <= 0) {
					PurchaseButton.interactable = true;

					checkReady.Dispose();
					ShopItemCost.text = "show_advertisement".ToLocalized();
				} else { 				
					ShopItemCost.text = string.Format("00:0{0}", currentThreadMs.ToString());
					LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
				}
			}, null, 1000, 6000);
		} else { 		
			Normal<AdvertisementManager>.Instance.tapjoyCpi.RequestClicked(() => {
				PurchaseButton.interactable = true;
			}, () => {
				PurchaseButton.interactable = true;
			});
		}
	}

	/// <summary>
	/// Ad flow states as used by the initialize, click, Update and reward handlers above.
	/// </summary>
	public enum AD_STATE{
		AD_READY,
		AD_REWARD_READY,
		AD_ONCOOL
	}
}
