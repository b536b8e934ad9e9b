/*
 * Builds the cash shop screen's five tabs from one shop list response and switches which tab's
 * grid the scroll view shows. OnEnter starts LoadShopList, which after a frame either reuses the
 * cached JSON or requests the list. The success callback stores the response and feeds both
 * UpdateCashShop, which sorts entries into the premium, gem, item and roulette grids, and
 * UpdateSpecialShop. Purchase and refresh notifications force a new request until OnExit removes
 * those observers. Rows already in a grid are reused by position, and new ones are instantiated
 * only past the existing count.
 */
using Boomlagoon.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIComponentShopTab : UIComponent
{
  public Text PremiumTabButtonText;
  public Text GemTabButtonText;
  public Text ItemTabButtonText;
  public Text RouletteTabButtonText;
  public Text SpecialShopButtonText;
  public SpecialShopHeadController SpecialHeadController;
  public RectTransform ScrollRectViewPort;
  public Transform MainShopActivity;
  public RectTransform PremiumShopGrid;
  public RectTransform CashhopGrid;
  public RectTransform ItemShopGrid;
  public RectTransform RouletteShopGrid;
  public RectTransform SpecialShopGrid;
  public Toggle PremiumShopToggle;
  public Toggle GemShopToggle;
  public Toggle itemShopToggle;
  public Toggle RouletteShopToggle;
  public Toggle SpecialShopToggle;
  public UIShopItemList ShopItemPreFab;
  public UIShopItemList PremiumShopItemPrefab;
  public UISpecialShopItemList SpecialShopItemPrefab;
  private const int cachedMin = 5;
  /// <summary>
  /// Last shop list response. LoadShopList reuses it on entry unless a reload is requested, and
  /// ResetJson clears it.
  /// </summary>
  private JSONObject shopCachedJson;
  private DateTime lastCachedTime;
  /// <summary>
  /// Viewport placement captured in Awake. It is restored when leaving the special tab, which
  /// shrinks the viewport by its header height.
  /// </summary>
  private Vector2 _scrollRectDefaultPosition;
  private Vector2 _scrollRectDefaultSize;
  private bool _requestWait;
  /// <summary>
  /// Scroll view whose content ChangeScrollContent swaps between the five tab grids.
  /// </summary>
  [SerializeField]
  private ScrollRect itemshopscroll;

  protected override void Awake()
  {
    base.Awake();
    // Captured before any tab switch, so ChangeScrollContent can undo the shift that
    // OnSpecialTabActivated applies.
    this._scrollRectDefaultPosition = this.ScrollRectViewPort.anchoredPosition;
    this._scrollRectDefaultSize = this.ScrollRectViewPort.sizeDelta;
  }

  public override void OnEnter()
  {
    base.OnEnter();
    Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LoadCashShopAdStartTime();
    Font uiStringFont = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
    this.SpecialShopButtonText.font = uiStringFont;
    this.PremiumTabButtonText.font = uiStringFont;
    this.GemTabButtonText.font = uiStringFont;
    this.ItemTabButtonText.font = uiStringFont;
    this.RouletteTabButtonText.font = uiStringFont;
    // Tab labels and fonts are reapplied on every entry, so a language change shows the next time
    // the screen opens.
    this.PremiumTabButtonText.text = ConstantValue.CashShopTabPremiumShop.ToLocalized(string.Empty);
    this.GemTabButtonText.text = ConstantValue.CashShopTabGem.ToLocalized(string.Empty);
    this.ItemTabButtonText.text = ConstantValue.CashShopTabItem.ToLocalized(string.Empty);
    this.RouletteTabButtonText.text = ConstantValue.CashShopTabRoulette.ToLocalized(string.Empty);
    this.SpecialShopButtonText.text = ConstantValue.CashShopTabSpecial.ToLocalized(string.Empty);
    // The special tab's toggle is visible only when the config flag is on, but its grid is still
    // filled by UpdateSpecialShop.
    this.SpecialShopToggle.gameObject.SetActive(Singleton.MonoBehaviour<Config>.Instance.SpecialShop);
    // With reNew false, a list cached on an earlier visit is drawn without a new request.
    this.StartCoroutine(this.LoadShopList(false));
    // Both a purchase and an explicit refresh reload with reNew true, which bypasses the cache.
    // OnExit must delete these same handlers.
    Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.BuyShopItem, this.RefreshShop);
    Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.RefreshShop, this.RefreshShop);
  }

  private void RefreshShop()
  {
    this.StartCoroutine(this.LoadShopList(true));
  }

  private void ForceUpdateShop()
  {
    APIHelper.ShopItemList(ShopType.Cash, this.OnSucessGetShopListItem, null);
  }

  public override void OnExit()
  {
    base.OnExit();
    // Removes the observers added in OnEnter, so the screen no longer reloads on purchases once it
    // has been left.
    Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.BuyShopItem, this.RefreshShop);
    Singleton.Normal<NotificationCenter>.Instance.Delete(NotificationCenter.Subject.RefreshShop, this.RefreshShop);
  }

  public override void Initialize()
  {
    base.Initialize();
  }

  private bool CanReloading()
  {
    DateTime now = DateTime.Now;
    bool expired = (now - this.lastCachedTime).TotalMinutes > 5.0;
    if (expired)
      this.lastCachedTime = now;
    return false;
  }

  private void ResetJson()
  {
    this.shopCachedJson = null;
  }

  private IEnumerator LoadShopList(bool reNew = false)
  {
    // Building happens at end of frame rather than inside the OnEnter or notification call itself.
    yield return new WaitForEndOfFrame();
    // The cache is used only when it is present and no reload is requested. Otherwise the
    // request's callback refills the cache.
    if (this.shopCachedJson != null && !reNew)
    {
      this.UpdateCashShop(this.shopCachedJson);
      this.UpdateSpecialShop(this.shopCachedJson);
    }
    else
      APIHelper.ShopItemList(ShopType.Cash, this.OnSucessGetShopListItem, null);
  }

  private void OnSucessGetShopListItem(JSONObject json)
  {
    // Caches the response before building, so a later LoadShopList without reNew can redraw from
    // it.
    this.shopCachedJson = json;
    this.UpdateCashShop(this.shopCachedJson);
    this.UpdateSpecialShop(this.shopCachedJson);
  }

  private GameObject MakeNewItem(Transform parent)
  {
    GameObject newItem = Instantiate<GameObject>(this.ShopItemPreFab.gameObject);
    newItem.transform.SetParent(parent);
    newItem.transform.localScale = Vector3.one;
    newItem.transform.localPosition = new Vector3(newItem.transform.localPosition.x, newItem.transform.localPosition.y, 0.0f);
    return newItem;
  }

  private void UpdateCashShop(JSONObject json)
  {
    // First pass: each "cash" entry becomes a ShopItem, and ids with no row in the shop table are
    // dropped.
    List<ShopItem> shopItemList = new List<ShopItem>();
    JSONArray jsonArray = null;
    if (json.ContainsKey("cash"))
      jsonArray = json.GetArray("cash");
    for (int index = 0; index < jsonArray.Length; ++index)
    {
      JSONObject shopInfo = jsonArray[index].Obj;
      // Every entry is handed to player data, including ones dropped below for lacking table data.
      Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetShopInfo(shopInfo);
      string featureString = shopInfo.ContainsKey("featured") ? shopInfo.GetString("featured") : null;
      // When the "featured" key is absent, the parser receives null and NONE is passed as its
      // fallback.
      ShopItem.FEATURE_TYPE enumValue = EnumUtility.ParserNonableUpper<ShopItem.FEATURE_TYPE>(featureString, ShopItem.FEATURE_TYPE.NONE);
      int shopItemIndex = (int) shopInfo["id"].Number;
      CSVData.ShopItemData shopItemData = Singleton.Normal<CSVData>.Instance.GetShopItemWithKey(shopItemIndex).Value;
      if (shopItemData != null)
      {
        ShopItem shopItem = new ShopItem(shopItemIndex, shopItemData, enumValue);
        shopItemList.Add(shopItem);
      }
    }
    // The sort uses ShopItem's own ordering, which sets the row order within each grid.
    shopItemList.Sort();
    // Each counter serves both as the child index to reuse and, afterwards, as that grid's row
    // count for its height.
    int premiumCount = 0;
    int cashCount = 0;
    int itemCount = 0;
    int rouletteCount = 0;
    for (int index = 0; index < shopItemList.Count; ++index)
    {
      ShopItem shopItem = shopItemList[index];
      GameObject gameObject = null;
      switch (shopItemList[index].TableData.CostType)
      {
        // Gem items are listed only when the running store has a product id: Android needs a
        // Google Play id and iPhone needs an App Store id, while other platforms pass both checks.
        // The continue statements skip the item entirely, including the post-switch setup.
        case CSVData.ShopItemData.AD_TYPE.CASH:
          if (!string.IsNullOrEmpty(shopItem.TableData.GooglePlaystoreProductId) || Application.platform != RuntimePlatform.Android)
          {
            if (!string.IsNullOrEmpty(shopItem.TableData.AppleAppstoreProductId) || Application.platform != RuntimePlatform.IPhonePlayer)
            {
              ++cashCount;
              // Past the existing children, a new row is created and initialized after the switch.
              // Otherwise the child at the same position is reinitialized in place.
              if (cashCount > this.CashhopGrid.childCount)
              {
                gameObject = Instantiate<GameObject>(this.ShopItemPreFab.gameObject);
                gameObject.transform.SetParent(this.CashhopGrid);
                break;
              }
              this.CashhopGrid.GetChild(cashCount - 1).GetComponent<UIShopItemList>().Initialize(shopItem);
              break;
            }
            continue;
          }
          continue;
        // AD_CPI items go to the item grid and are moved to the front, so they sit above the other
        // item rows.
        case CSVData.ShopItemData.AD_TYPE.AD_CPI:
          ++itemCount;
          if (itemCount > this.ItemShopGrid.childCount)
          {
            gameObject = Instantiate<GameObject>(this.ShopItemPreFab.gameObject);
            gameObject.transform.SetParent(this.ItemShopGrid);
            gameObject.transform.SetAsFirstSibling();
            break;
          }
          this.ItemShopGrid.GetChild(itemCount - 1).GetComponent<UIShopItemList>().Initialize(shopItem);
          this.ItemShopGrid.GetChild(itemCount - 1).GetComponent<UIShopItemList>().transform.SetAsFirstSibling();
          break;
        default:
          switch (shopItemList[index].TableData.ItemType)
          {
            // For other cost types, STEPPED items use the premium prefab in the premium grid, and
            // groups containing "roulette" go to the roulette grid. Everything else goes to the
            // item grid.
            case CSVData.ShopItemData.Type.STEPPED:
              ++premiumCount;
              if (premiumCount > this.PremiumShopGrid.childCount)
              {
                gameObject = Instantiate<GameObject>(this.PremiumShopItemPrefab.gameObject);
                gameObject.transform.SetParent(this.PremiumShopGrid);
                break;
              }
              this.PremiumShopGrid.GetChild(premiumCount - 1).GetComponent<UIShopItemList>().Initialize(shopItem);
              break;
            default:
              if (shopItemList[index].TableData.ItemGroup.Contains("roulette"))
              {
                ++rouletteCount;
                if (rouletteCount > this.RouletteShopGrid.childCount)
                {
                  gameObject = Instantiate<GameObject>(this.ShopItemPreFab.gameObject);
                  gameObject.transform.SetParent(this.RouletteShopGrid);
                  break;
                }
                this.RouletteShopGrid.GetChild(rouletteCount - 1).GetComponent<UIShopItemList>().Initialize(shopItem);
                break;
              }
              ++itemCount;
              if (itemCount > this.ItemShopGrid.childCount)
              {
                gameObject = Instantiate<GameObject>(this.ShopItemPreFab.gameObject);
                gameObject.transform.SetParent(this.ItemShopGrid);
                break;
              }
              this.ItemShopGrid.GetChild(itemCount - 1).GetComponent<UIShopItemList>().Initialize(shopItem);
              break;
          }
          break;
      }
      // Only newly created rows reach this block. Scale is reset and z is zeroed because SetParent
      // keeps the world-space transform.
      if (gameObject != null)
      {
        gameObject.transform.localScale = Vector3.one;
        Vector3 localPosition = gameObject.transform.localPosition;
        localPosition.z = 0.0f;
        gameObject.transform.localPosition = localPosition;
        gameObject.GetComponent<UIShopItemList>().Initialize(shopItem);
      }
    }
    // Grid height is 136 per row minus 4; for example, 3 gem rows give 3 × 136 − 4 = 404.
    this.PremiumShopGrid.sizeDelta = new Vector2(750f, 136 * premiumCount - 4);
    this.CashhopGrid.sizeDelta = new Vector2(750f, 136 * cashCount - 4);
    this.ItemShopGrid.sizeDelta = new Vector2(750f, 136 * itemCount - 4);
    this.RouletteShopGrid.sizeDelta = new Vector2(750f, 136 * rouletteCount - 4);
    // Margins are set after all rows exist, so the first and last positions are known.
    this.SetChildrensMargin(this.PremiumShopGrid);
    this.SetChildrensMargin(this.CashhopGrid);
    this.SetChildrensMargin(this.ItemShopGrid);
    this.SetChildrensMargin(this.RouletteShopGrid);
    this._requestWait = false;
  }

  private void UpdateSpecialShop(JSONObject json)
  {
    // Reads the "special" object: its "items" array, and "refresh_time", an hour count added to
    // today's date.
    JSONObject objectWithKey = json.GetObject("special");
    JSONArray array = objectWithKey.GetValue("items").Array;
    int refreshHour = (int) objectWithKey.GetValue("refresh_time").Number;
    // Collects every special row under this component, inactive ones included, and destroys rows
    // from the front until no more rows remain than there are items.
    List<UISpecialShopItemList> specialShopItem = new List<UISpecialShopItemList>(this.GetComponentsInChildren<UISpecialShopItemList>(true));
    while (specialShopItem.Count > array.Length)
    {
      Destroy(specialShopItem[0].gameObject);
      specialShopItem.RemoveAt(0);
    }
    int index = 0;
    foreach (JSONValue jsonValue in array)
    {
      JSONObject jsonObject = jsonValue.Obj;
      int id = (int) jsonObject.GetNumber("id");
      bool isBought = jsonObject.GetBoolean("is_buy");
      UISpecialShopItemList specialShopItemList;
      // Rows are reused by position, and new ones are instantiated once the grid has no more
      // children.
      if (index + 1 > this.SpecialShopGrid.childCount)
      {
        specialShopItemList = Instantiate<UISpecialShopItemList>(this.SpecialShopItemPrefab);
        specialShopItemList.transform.SetParent(this.SpecialShopGrid);
      }
      else
        specialShopItemList = specialShopItem[index];
      specialShopItemList.transform.localPosition = Vector3.zero;
      specialShopItemList.transform.localScale = Vector3.one;
      specialShopItemList.Initialize(id, isBought);
      ++index;
    }
    // The next refresh is today at refresh_time hours, moved to tomorrow if that moment has passed
    // on server time. For example, refresh_time 9 at 10:00 gives tomorrow at 09:00.
    DateTime dateTime = DateTime.Today;
    dateTime = dateTime.AddHours(refreshHour);
    if (dateTime <= ServerTime.RealtimeNow)
      dateTime = dateTime.AddDays(1.0);
    this.SpecialHeadController.Initiailize(dateTime);
    this.UpdateSpecialShopContentsSize();
    this._requestWait = false;
  }

  private void UpdateSpecialShopContentsSize()
  {
    // The special grid holds three items per row, 273 high. For example, 7 items give 7 / 3 =
    // 2.33, the ceiling is 3, and the height is 819.
    float rowHeight = 273f;
    float rows = (float) (this.SpecialShopGrid.childCount / 3.0);
    Vector2 sizeDelta = new Vector2(this.SpecialShopGrid.sizeDelta.x, (float) (rowHeight * Math.Ceiling(rows)));
    // The grid is returned to its top position whenever its contents are rebuilt.
    this.SpecialShopGrid.anchoredPosition = new Vector2(0.0f, 0.0f);
    this.SpecialShopGrid.sizeDelta = sizeDelta;
  }

  /// <summary>
  /// Marks the first row TOP, the last BOTTOM and the rest MIDDLE, and a single row gets TOP. Only
  /// active rows are collected.
  /// </summary>
  public void SetChildrensMargin(RectTransform grid)
  {
    UIShopItemList[] componentsInChildren = grid.GetComponentsInChildren<UIShopItemList>();
    for (int index = 0; index < componentsInChildren.Length; ++index)
    {
      if (index == 0)
        componentsInChildren[index].SetMargin(LIST_ITEM_POSITION.TOP);
      else if (index < componentsInChildren.Length - 1)
        componentsInChildren[index].SetMargin(LIST_ITEM_POSITION.MIDDLE);
      else
        componentsInChildren[index].SetMargin(LIST_ITEM_POSITION.BOTTOM);
    }
  }

  /// <summary>
  /// Hides the previous grid and shows the new one. The viewport is restored while content still
  /// points at the old grid, since the special-grid check compares against it.
  /// </summary>
  private void ChangeScrollContent(RectTransform content)
  {
    if (this.itemshopscroll.content != null)
      this.itemshopscroll.content.gameObject.SetActive(false);
    if (this.itemshopscroll.content == this.SpecialShopGrid)
    {
      this.ScrollRectViewPort.anchoredPosition = this._scrollRectDefaultPosition;
      this.ScrollRectViewPort.sizeDelta = this._scrollRectDefaultSize;
    }
    this.itemshopscroll.content = content;
    this.itemshopscroll.content.gameObject.SetActive(true);
  }

  public void OnPremiumshopActivated(bool activated)
  {
    // Calls with false, sent when the toggle turns off, are ignored, so only the tab being turned
    // on acts.
    if (!activated)
      return;
    UISoundController.Play(UISoundType.Tab);
    this.ChangeScrollContent(this.PremiumShopGrid);
  }

  public void OnGemShopActivated(bool activated)
  {
    if (!activated)
      return;
    UISoundController.Play(UISoundType.Tab);
    this.ChangeScrollContent(this.CashhopGrid);
  }

  public void OnItemTabActivated(bool activated)
  {
    if (!activated)
      return;
    UISoundController.Play(UISoundType.Tab);
    this.ChangeScrollContent(this.ItemShopGrid);
  }

  public void OnRouletteTabActivated(bool activated)
  {
    if (!activated)
      return;
    UISoundController.Play(UISoundType.Tab);
    this.ChangeScrollContent(this.RouletteShopGrid);
  }

  public void OnSpecialTabActivated(bool activated)
  {
    if (!activated)
      return;
    UISoundController.Play(UISoundType.Tab);
    this.ChangeScrollContent(this.SpecialShopGrid);
    // Shrinks the viewport from the top by the special header's height, leaving room for the
    // header. ChangeScrollContent undoes this when another tab is chosen.
    float height = this.SpecialHeadController.SpecialShopHead.GetComponent<RectTransform>().rect.height;
    this.ScrollRectViewPort.anchoredPosition -= new Vector2(0.0f, height);
    this.ScrollRectViewPort.sizeDelta -= new Vector2(0.0f, height);
  }
}
