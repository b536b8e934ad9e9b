/*
 * Runs in-app purchases for shop items along one of two store paths, chosen by Config.Store: a
 * OneStore path through OneStoreIapManager, or a Google Play path through the
 * UM_InAppPurchaseManager client. PurchaseItem records a single PurchaseStruct in _currentPurchase
 * and fetches a developer payload from the server. The payload is then saved in PlayerPrefs, the
 * store is asked to charge, and the resulting receipt is sent to the server to be checked.
 * _currentPurchase also acts as a lock: while it is set, PurchaseItem refuses new requests, and
 * FinishedWork clears it and calls the caller's callback once. Saved payloads let Initialize
 * resend receipts for OneStore purchases that stopped before the server confirmed them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// Tracks one purchase in progress: the shop item key, the store product ID, the developer payload
/// the server issued for it, and how far payload retrieval got.
/// </summary>
public class PurchaseStruct
{
	/// <summary>
	/// None until the payload request is answered, GotPayLoad when the answer had success and a
	/// payload, PayLoadFail when it answered without success.
	/// </summary>
	public enum State
	{
		None,
		GotPayLoad,
		PayLoadFail,
	};
	public State CurrentState;
	public int ShopItemID;
	public string StoreID;
	public string DevelopmentPayLoad;

	public PurchaseStruct(int id, string storeID, string developmentPayLoad)
	{
		ShopItemID = id;
		StoreID = storeID;
		DevelopmentPayLoad = developmentPayLoad;
		CurrentState = State.None;
	}
}

public class Purchaser : Singleton.MonoBehaviour<Purchaser>
{
	public enum StoreType
	{
		OneStore = 1,
		PlayStore = 2,
		AppStore = 3
	}

	/// <summary>
	/// PlayerPrefs key holding a string array of JSON entries, each pairing a product_id with the
	/// payload of a purchase the server has not yet confirmed.
	/// </summary>
	private const string _payloadsKey = "iap_payloads";
	private const string _productIDKey = "product_id";
	private const string _payloadKey = "payload";

	/// <summary>
	/// Non-null while a purchase or receipt replay is running; PurchaseItem,
	/// CheckInterruptOneStorePayload and ConsumeOneStoreItem all read it to run one purchase at a
	/// time.
	/// </summary>
	private PurchaseStruct _currentPurchase;
	private Action<bool> _finishedWork;

	/// <summary>
	/// Appends without checking for an existing entry, so saving the same pair twice stores it
	/// twice.
	/// </summary>
	private void SavePayloads(string productID, string payload)
	{
		var payloads = new List<string>(PlayerPrefsX.GetStringArray(_payloadsKey));
		var jsonItem = new JSONObject();
		jsonItem.Add(_productIDKey, productID);
		jsonItem.Add(_payloadKey, payload);
		payloads.Add(jsonItem.ToString());
		PlayerPrefsX.SetStringArray(_payloadsKey, payloads.ToArray());
	}

	/// <summary>
	/// Rebuilds the entry exactly as SavePayloads does, with the same key order, so the serialized
	/// text matches and RemoveAll compares by exact string; every copy is removed, and PlayerPrefs
	/// is written back only when something matched.
	/// </summary>
	private void RemovePayloads(string productID, string payload)
	{
		var payloads = new List<string>(PlayerPrefsX.GetStringArray(_payloadsKey));
		var jsonItem = new JSONObject();
		jsonItem.Add(_productIDKey, productID);
		jsonItem.Add(_payloadKey, payload);
		string jsonStr = jsonItem.ToString();
		if (payloads.RemoveAll(p =>
		{
			return p == jsonStr;
		}) > 0)
		{
			PlayerPrefsX.SetStringArray(_payloadsKey, payloads.ToArray());
		}
	}

	/// <summary>
	/// Parses each stored entry back into a (product ID, payload) pair, in the order the entries
	/// were saved.
	/// </summary>
	private List<KeyValuePair<string, string>> LoadPayloads()
	{
		var list = new List<KeyValuePair<string, string>>();
		string[] payloadArr = PlayerPrefsX.GetStringArray(_payloadsKey);
		for (int i = 0; i < payloadArr.Length; ++i)
		{
			var jsonItem = JSONObject.Parse(payloadArr[i]);
			list.Add(new KeyValuePair<string, string>(jsonItem.GetString(_productIDKey), jsonItem.GetString(_payloadKey)));
		}
		return list;
	}

	/// <summary>
	/// The product list is cleared first so repeated calls do not pile up products. For OneStore it
	/// replays interrupted receipts; otherwise it registers each shop item that has a Google Play
	/// product ID as a consumable, pushes the settings to the platform and connects. Purchase
	/// results are hooked only once the connection succeeds.
	/// </summary>
	public void Initialize()
	{
		UltimateMobileSettings.Instance.InAppProducts.Clear();
		if (Singleton.MonoBehaviour<Config>.Instance.Store == Config.StoreType.One)
		{
			StartCoroutine(CheckInterruptOneStorePayload());
		}
		else
		{
			// Only items with a non-empty GooglePlaystoreProductId become store products, and that
			// ID is used for both the product's id and its AndroidId.
			var playstoreItems = Singleton.Normal<CSVData>.Instance.ShopItemDatas.Values
									 .ToList()
									 .FindAll(shopItem =>
									 {
										 return !string.IsNullOrEmpty(shopItem.GooglePlaystoreProductId);
									 });
			for (int i = 0; i < playstoreItems.Count; ++i)
			{
				UM_InAppProduct product = new UM_InAppProduct();
				product.id = product.AndroidId = playstoreItems[i].GooglePlaystoreProductId;
				product.DisplayName = playstoreItems[i].Name.ToLocalized(string.Empty);
				product.Description = playstoreItems[i].Description.ToLocalized(string.Empty);
				product.Type = UM_InAppType.Consumable;
				UltimateMobileSettings.Instance.AddProduct(product);
			}

			UM_InAppPurchaseManager.UpdatePlatfromsInAppSettings();
			UM_InAppPurchaseManager.Client.OnServiceConnected += OnServiceConnected;
			UM_InAppPurchaseManager.Client.Connect();
		}
	}


	/// <summary>
	/// For each saved entry whose product ID maps to a OneStore shop item, it rebuilds
	/// _currentPurchase and resends the receipt. It then waits frame by frame until FinishedWork
	/// clears _currentPurchase, so receipts are checked one after another. Entries with unknown
	/// product IDs are skipped.
	/// </summary>
	System.Collections.IEnumerator CheckInterruptOneStorePayload()
	{
		var payloads = LoadPayloads();
		for (int i = 0; i < payloads.Count; ++i)
		{
			var shopItem = Singleton.Normal<CSVData>.Instance.GetOneStoreItem(payloads[i].Key);
			if (shopItem.Value == null)
			{
				continue;
			}
			_currentPurchase = new PurchaseStruct(shopItem.Key, shopItem.Value.OnestoreProductId, payloads[i].Value);
			ConsumeOneStoreItem();
			while (_currentPurchase != null)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Unsubscribes itself so it handles a single connection result. On success it hooks purchase
	/// results and deletes all saved payloads; on failure it only logs.
	/// </summary>
	private void OnServiceConnected(UM_BillingConnectionResult result)
	{
		UM_InAppPurchaseManager.Client.OnServiceConnected -= OnServiceConnected;
		if (result.isSuccess)
		{
			UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFinished;
			PlayerPrefs.DeleteKey(_payloadsKey);
		}
		else
		{
			Debug.Log("Purchase service connect failed : " + result.message);
		}
	}

	/// <summary>
	/// Returns false and does nothing while another purchase is active. A true return means the
	/// purchase was started, not that it was bought; the outcome arrives later through
	/// finishedFunc.
	/// </summary>
	public bool PurchaseItem(int itemID, Action<bool> finishedFunc)
	{
		if (_currentPurchase == null)
		{
			var shopItem = Singleton.Normal<CSVData>.Instance.GetShopItemWithKey(itemID);
			string productID = (Singleton.MonoBehaviour<Config>.Instance.Store == Config.StoreType.One) ?
							   shopItem.Value.OnestoreProductId : shopItem.Value.GooglePlaystoreProductId;
			_finishedWork = finishedFunc;
			var result = new PurchaseStruct(shopItem.Key, productID, null);
			_currentPurchase = result;
			StartCoroutine(GetPayLoadFromServer(productID));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Polls every 0.1 s until the success callback sets isfinished, then branches on the state
	/// OnSuccessGetPayLoad left. With GotPayLoad, OneStore is asked for payment and a successful
	/// payment goes to receipt checking, while Google Play starts a purchase whose result arrives
	/// in OnPurchaseFinished. Any other state finishes the purchase with false.
	/// </summary>
	private IEnumerator GetPayLoadFromServer(string itemSKU)
	{
		bool isfinished = false;
		APIHelper.GetDevelopmentPayLoad(_currentPurchase.ShopItemID,
										(json) =>
										{
											OnSuccessGetPayLoad(json);
											isfinished = true;
											return;
										},
										OnFailedGetPayLoad);
		while (!isfinished)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// The entry is stored before the store is asked to charge, so a payment cut off after this
		// point leaves a record that CheckInterruptOneStorePayload can replay.
		SavePayloads(_currentPurchase.StoreID, _currentPurchase.DevelopmentPayLoad);
		if (_currentPurchase.CurrentState == PurchaseStruct.State.GotPayLoad)
		{
			if (Singleton.MonoBehaviour<Config>.Instance.Store == Config.StoreType.One)
			{
				Singleton.MonoBehaviour<OneStoreIapManager>.Instance.RequestPayment(itemSKU, _currentPurchase.DevelopmentPayLoad, (success) =>
				{
					if (success)
					{
						ConsumeOneStoreItem();
					}
					else
					{
						FinishedWork(false);
					}
				});
			}
			else
			{
				// This loading dialog stays up until OnPurchaseFinished pops it.
				var inGameLoadingDialog = new DialogDataInGameLoading();
				Singleton.Normal<DialogManager>.Instance.PushFirst(inGameLoadingDialog);
				UM_InAppPurchaseManager.Client.Purchase(itemSKU);
			}
		}
		else
		{
			FinishedWork(false);
		}
	}

	/// <summary>
	/// Only records the outcome on _currentPurchase; GetPayLoadFromServer reads it once its wait
	/// loop ends.
	/// </summary>
	public void OnSuccessGetPayLoad(JSONObject json)
	{
		if (json["success"].Boolean)
		{
			_currentPurchase.DevelopmentPayLoad = json["developer_payload"].Str;
			_currentPurchase.CurrentState = PurchaseStruct.State.GotPayLoad;
		}
		else
		{
			_currentPurchase.CurrentState = PurchaseStruct.State.PayLoadFail;
		}
	}

	public void OnFailedGetPayLoad(JSONObject json)
	{
		FinishedWork(false);
	}

	/// <summary>
	/// A receipt is built only for a successful Google result in Purchased state, with the
	/// developer payload, shop_info, package name, SKU and token; every other result finishes with
	/// false.
	/// </summary>
	private void OnPurchaseFinished(UM_PurchaseResult result)
	{
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.InGameLoading);
		bool checkValidation = false;
		var json = new JSONObject();
		if (result.isSuccess)
		{
			json.Add("developer_payload", _currentPurchase.DevelopmentPayLoad);
			if (result.Google_PurchaseInfo != null)
			{
				if (result.Google_PurchaseInfo.State == GP_PurchaseState.Purchased)
				{
					checkValidation = true;
					// Sent as a number: PlayStore casts to 2.0, which tells the server which store
					// the receipt came from.
					json.Add("shop_info", (double)Purchaser.StoreType.PlayStore);
					json.Add("packageName", result.Google_PurchaseInfo.PackageName);
					json.Add("productId", result.Google_PurchaseInfo.SKU);
					json.Add("purchaseToken", result.Google_PurchaseInfo.Token);
				}
			}
		}

		if (checkValidation)
		{
			APIHelper.CheckReceipt(json, (responseData) => { OnSuccessCheckReceipt(responseData); },
												   (responseData) => { OnFailedCheckReceipt(responseData); });
		}
		else
		{
			FinishedWork(false);
		}
	}

	/// <summary>
	/// On success it flags the item in PlayerPrefs under purchase_item_ plus the response's
	/// item_id, updates achievements, drops the saved payload, records analytics, finishes with
	/// true and then tells the player the item went to the mailbox.
	/// </summary>
	public void OnSuccessCheckReceipt(JSONObject json)
	{
		if (json["success"].Boolean)
		{
			PlayerPrefs.SetInt("purchase_item_" + json["item_id"].ToString(), 1);
			Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchieveBuyShopItem();
			RemovePayloads(_currentPurchase.StoreID, _currentPurchase.DevelopmentPayLoad);
			Singleton.MonoBehaviour<Analytics>.Instance.Transaction(Singleton.Normal<CSVData>.Instance.GetShopItem(_currentPurchase.ShopItemID));
			// RemovePayloads and the analytics call read _currentPurchase, so they must run before
			// FinishedWork sets it to null.
			FinishedWork(true);

			string openText = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("cash_item_move_to_mailbox", string.Empty);
			var dialog = new DialogDataAlert(string.Empty, openText, null);
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialog);

			if (SceneController.CurrentSceneController() is GameSceneController)
			{
				(SceneController.CurrentSceneController() as GameSceneController).topNavigation.SetMailBoxNewImage(true);
			}
		}
	}

	public void OnFailedCheckReceipt(JSONObject json)
	{
		FinishedWork(false);
	}

	/// <summary>
	/// Sends a OneStore receipt check built from shop_info 1, the server date as an eight-digit
	/// year-month-day string, and the current payload. It returns without a request when no
	/// purchase is active.
	/// </summary>
	public void ConsumeOneStoreItem()
	{
		if (_currentPurchase == null)
		{
			return;
		}

		var json = new JSONObject
			{
				{ "shop_info", (double)Purchaser.StoreType.OneStore },
				{ "date", ServerTime.Now.ToString("yyyyMMdd") },
				{ "developer_payload", _currentPurchase.DevelopmentPayLoad }
			};
		APIHelper.CheckReceipt(json, (responseData) => { OnSuccessCheckReceipt(responseData); },
											   (responseData) => { OnFailedCheckReceipt(responseData); });



	}

	/// <summary>
	/// Clearing _currentPurchase lets PurchaseItem accept a new request. The callback is dropped
	/// after one call, so a later FinishedWork, such as one from a receipt replay that set no
	/// callback, only clears state.
	/// </summary>
	private void FinishedWork(bool success)
	{
		_currentPurchase = null;
		if (_finishedWork == null)
		{
			return;
		}
		_finishedWork(success);
		_finishedWork = null;
	}

}
