/*
 * Displays one special shop item and runs its purchase flow. Initialize loads the item's table
 * data by id, then lays out the icons, the localized name, the event-adjusted cost and the reward
 * amount, and moves sold-out entries to the end of their parent. Pressing buy disables the button
 * and pushes a confirm, not-enough-currency or inventory-full dialog. Confirming sends the
 * purchase request, and the success handler updates currencies, shows the reward popup and marks
 * the item sold out. Each path that does not end in a successful purchase re-enables the button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Boomlagoon.JSON;
using Facebook.MiniJSON;
using System.Collections.Generic;

public class UISpecialShopItemList : MonoBehaviour
{
    public Image ItemIcon;

    public Image RewardTypeIcon;
    public Text RewardAmount;

    public Text Name;

    public Image CostTypeIcon;
    public Text Cost;

    public Button BuyButton;
    public EventTagController EventTag;

    public GameObject SoldOutTag;

    public Sprite GoldIcon;
    public Sprite GemIcon;
    public Sprite AncientCoinIcon;
    public Sprite RunStonIcon;
    public Sprite HonorCoinIcon;
    public Sprite EquipmentGradeIcon;
    public Sprite HeroSoulStonIcon;

    /// <summary>
    /// Item id used for the table lookup, the event cost and tag lookups, and the purchase request.
    /// </summary>
    private int _id;
    private bool _isSoldOut;

    /// <summary>
    /// Null until Initialize runs; CostAmount checks for this, while the other members read it
    /// directly.
    /// </summary>
    private CSVData.SpecialShopItemData _data;

    private PlayerData PlayerData
    {
        get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
    }

    /// <summary>
    /// Reads the player's balance in the item's cost currency and compares it with the
    /// event-adjusted cost. For example, 120 gems against a cost of 100 gives true. A cost type not
    /// listed leaves the balance at 0, so the item is then buyable only when its cost is 0 or less.
    /// </summary>
    private bool IsCanBuy
    {
        get
        {
            double cost = 0;

            switch (_data.CostIconType)
            {
                case COST_TYPE.GEM:
                    cost = PlayerData.Gem;
                    break;
                case COST_TYPE.GOLD:
                    cost = PlayerData.Gold;
                    break;
                case COST_TYPE.HONOR_COIN:
                    cost = PlayerData.HonorCoin;
                    break;
                case COST_TYPE.RUNE_STONE:
                    cost = PlayerData.RuneStone;
                    break;
                case COST_TYPE.ANCIENT_COIN:
                    cost = PlayerData.AncientCoin;
                    break;
            }

            return cost >= CostAmount;
        }
    }

    /// <summary>
    /// Evaluated on every read rather than cached: it passes the table cost and the item id to the
    /// event manager and returns that result. When the data is missing it logs an error and returns
    /// 0.
    /// </summary>
    double CostAmount
    {
        get
        {
            if (null == _data)
            {
                Debug.LogError("Error : SpecialShopItemData is null");
                return 0;
            }

            return Singleton.Normal<EventManager>.Instance.GetCost(EventManager.KIND_OF_EVENT.SPECIAL_SHOP, _id, _data.CostValue);
        }
    }


    /// <summary>
    /// Fonts do not depend on the item, so they are set once here, before any Initialize call.
    /// </summary>
    void Awake()
    {
        InitializeFont();
    }

    /// <summary>
    /// Must run before the buy button is used, since the layout, the price checks and the purchase
    /// callbacks all read _data.
    /// </summary>
    public void Initialize(int id, bool soldOut)
    {
        _id = id;
        _isSoldOut = soldOut;

        _data = Singleton.Normal<CSVData>.Instance.GetSpecialShopItem(_id);

        InitializeUI();
    }

    private void InitializeFont()
    {
        Font holyEngFont = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();

        RewardAmount.font = holyEngFont;
        Name.font = holyEngFont;
        Cost.font = holyEngFont;
    }

    private void InitializeUI()
    {
        // Sold-out entries go to the end of the sibling list and available ones to the front. Each
        // available item is placed first in turn, so later-initialized available items end up
        // ahead of earlier ones.
        if (true == _isSoldOut)
        {
            transform.SetAsLastSibling();
        }
        else
        {
            transform.SetAsFirstSibling();
        }

        SoldOutTag.SetActive(_isSoldOut);

        ItemIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(_data.IconResource);
        Name.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(_data.Name, string.Empty);

        BuyButton.interactable = !_isSoldOut;

        CostTypeIcon.sprite = GetCostIcon(_data.CostIconType);
        // Gem and honor coin costs are shown as plain numbers. Gold and every other cost type go
        // through ToBigNum.
        switch (_data.CostIconType)
        {
            case COST_TYPE.GEM:
            case COST_TYPE.HONOR_COIN:
                Cost.text = CostAmount.ToString();
                break;

            case COST_TYPE.GOLD:
            default:
                Cost.text = CostAmount.ToBigNum();
                break;
        }

        // The amount text is set only for a positive amount; PolishingUI clears and hides the
        // label otherwise.
        if (0 < _data.RewardAmount)
        {
            RewardAmount.text = _data.RewardAmount.ToString();
        }

        EventTag.SetEventTag(EventManager.KIND_OF_EVENT.SPECIAL_SHOP, _id);

        PolishingUI(_data.RewardType);
    }

    /// <summary>
    /// Arranges the reward label and the item icon's anchors, pivot, scale and size according to
    /// the reward type. It runs after the icon sprite is assigned, because SetNativeSize uses that
    /// sprite.
    /// </summary>
    void PolishingUI(RewardStruct.RewardType type)
    {
        // A zero or negative reward amount empties and hides the label. No branch below turns the
        // label back on.
        if (0 >= _data.RewardAmount)
        {
            RewardAmount.text = string.Empty;
            RewardAmount.gameObject.SetActive(false);
        }

        switch (type)
        {
            // 딜레틴트
            case RewardStruct.RewardType.HERO_SOUL_STONE:
                RewardTypeIcon.gameObject.SetActive(true);
                RewardTypeIcon.sprite = HeroSoulStonIcon;
                // Anchors the icon at bottom-center, sizes it to the sprite and then triples that
                // size. For example, a 40×40 sprite becomes 120×120.
                ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.0f);
                ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.0f);
                ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.0f);
                ItemIcon.rectTransform.localScale = new Vector2(1.0f, 1.0f);
                ItemIcon.SetNativeSize();
                ItemIcon.rectTransform.sizeDelta *= 3;

                RewardAmount.alignment = TextAnchor.LowerRight;
                RewardAmount.color = Color.white;
                break;

            // 딜레틴트 재련석
            case RewardStruct.RewardType.GROUP_SOUL_STONE:
                RewardTypeIcon.gameObject.SetActive(false);
                ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                // This type is enlarged through localScale (1.5) rather than through sizeDelta.
                ItemIcon.rectTransform.localScale = new Vector2(1.5f, 1.5f);
                ItemIcon.SetNativeSize();

                RewardAmount.alignment = TextAnchor.LowerRight;
                RewardAmount.color = Color.white;
                break;

            // 장비
            case RewardStruct.RewardType.EQUIPMENTS:
                RewardTypeIcon.gameObject.SetActive(true);
                RewardTypeIcon.sprite = EquipmentGradeIcon;
                ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.localScale = new Vector2(1.0f, 1.0f);
                ItemIcon.SetNativeSize();

                // Equipment shows its amount lower-left in yellow; every other type uses
                // lower-right in white.
                RewardAmount.alignment = TextAnchor.LowerLeft;
                RewardAmount.color = Color.yellow;
                break;

            // 재료, 소비 아이템
            case RewardStruct.RewardType.MATERIALS:
            case RewardStruct.RewardType.CONSUMABLES:
                RewardTypeIcon.gameObject.SetActive(false);
                ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.localScale = new Vector2(1.0f, 1.0f);
                ItemIcon.SetNativeSize();

                RewardAmount.alignment = TextAnchor.LowerRight;
                RewardAmount.color = Color.white;
                break;

            default:
                RewardTypeIcon.gameObject.SetActive(false);
                ItemIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                ItemIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                // Uses a fixed 114×114 size instead of the sprite's native size, and does not set
                // localScale.
                ItemIcon.rectTransform.sizeDelta = new Vector2(114, 114);

                RewardAmount.alignment = TextAnchor.LowerRight;
                RewardAmount.color = Color.white;
                break;
        }
    }

    /// <summary>
    /// Maps a cost type to its inspector sprite. An unlisted type logs a message and returns null.
    /// </summary>
    private Sprite GetCostIcon(COST_TYPE type)
    {
        Sprite icon = null;

        switch (type)
        {
            case COST_TYPE.GEM:
                icon = GemIcon;
                break;

            case COST_TYPE.GOLD:
                icon = GoldIcon;
                break;

            case COST_TYPE.ANCIENT_COIN:
                icon = AncientCoinIcon;
                break;

            case COST_TYPE.RUNE_STONE:
                icon = RunStonIcon;
                break;

            case COST_TYPE.HONOR_COIN:
                icon = HonorCoinIcon;
                break;
        }

        if (null == icon)
        {
            Debug.Log("Failed to GetCostIcon");
        }

        return icon;
    }

    private DialogData CreateDialogConfirmCost()
    {
        DialogData result = null;
        // Converts the cost type to COST_TYPE by parsing its name; Enum.Parse throws if the name
        // is not a COST_TYPE member.
        COST_TYPE costType = (COST_TYPE)(Enum.Parse(typeof(COST_TYPE), _data.CostIconType.ToString()));

        // The dialog shows the same CostAmount that IsCanBuy checked and wires in the confirm and
        // cancel handlers below. The title key falls back to the given Korean text.
        result = new DialogDataConfirmCost(
            Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(
                "special_shop_buy_title", "특수상점 구매"
                ),
                Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(
                "shop_really_buy_item", string.Empty
                ),
                costType, CostAmount, ConfirmCallback, CancleCallback
            );
        return result;
    }

    private DialogData CreateNotEnoughProperty()
    {
        DialogData result = null;
        string stringKey = null;

        // An unlisted cost type leaves the key null.
        switch (_data.CostIconType)
        {
            case COST_TYPE.GEM:
                stringKey = "err_not_enough_gem";
                break;
            case COST_TYPE.GOLD:
                stringKey = "err_not_enough_gold";
                break;
            case COST_TYPE.HONOR_COIN:
                stringKey = "err_not_enough_honor_coin";
                break;
            case COST_TYPE.RUNE_STONE:
                stringKey = "err_not_enough_rune";
                break;
            case COST_TYPE.ANCIENT_COIN:
                stringKey = "err_not_enough_ancient_coin";
                break;
        }

        result = new DialogDataAlert(
            string.Empty,
            Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(
                stringKey, string.Empty
                ),
            () =>
            {
                // Closing the alert is the only point where this path re-enables the buy button.
                BuyButton.interactable = true;
            }
            );

        return result;
    }

    /// <summary>
    /// Re-enables the button at once because the fade alert is created with no callback; 1.5 is
    /// passed as its duration argument.
    /// </summary>
    private DialogData CreateInventoryhWarning()
    {
        BuyButton.interactable = true;
        return new DialogDataFadeAlert(
            Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("not_enough_inventory_one", string.Empty),
            null, 1.5f);
    }

    /// <summary>
    /// The inventory check runs after the currency check and replaces its dialog. A failed capacity
    /// check therefore shows the inventory warning even when the player has enough currency.
    /// </summary>
    public void BuyButtonCallback()
    {
        DialogData dialogData = null;

        // Disabled before any dialog is pushed, so repeated taps cannot queue several dialogs for
        // the same item.
        BuyButton.interactable = false;

        if (true == IsCanBuy)
        {
            dialogData = CreateDialogConfirmCost();
        }
        else
        {
            dialogData = CreateNotEnoughProperty();
        }

        if (false == InventoryService.CheckReqCapacity(1, null))
        {
            dialogData = CreateInventoryhWarning();
        }

        Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
    }

    /// <summary>
    /// Closes the confirm dialog and sends the purchase request. The button stays disabled until
    /// OnSuccessBuyItem or OnFailedBuyItem runs.
    /// </summary>
    void ConfirmCallback()
    {
        BuyButton.interactable = false;
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ConfirmCost);

        APIHelper.SpecialShopBuy(_id, OnSuccessBuyItem, OnFailedBuyItem);
    }

    void CancleCallback()
    {
        BuyButton.interactable = true;
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ConfirmCost);
    }

    /// <summary>
    /// Applies the response's currency object first. It then subtracts a gold cost and adds a gold
    /// reward locally. For example, 1000 gold, a cost of 300 and no gold reward leave 700.
    /// </summary>
    public void OnSuccessBuyItem(JSONObject json)
    {
        PlayerData.SetCurrencyLegacyWay(json.GetObject("currency"));


        switch (_data.CostIconType)
        {
            case COST_TYPE.GOLD:
                PlayerData.SetGold(PlayerData.Gold - CostAmount);
                break;
        }


        switch (_data.RewardType)
        {
            case RewardStruct.RewardType.GOLD:
                PlayerData.SetGold(PlayerData.Gold + _data.RewardAmount);
                break;
        }


        // The reward popup is pushed only when the parsed reward list is not null.
        JSONObject result = json.GetObject("result");
        List<RewardStruct> resultList = Singleton.MonoBehaviour<MainGameManager>.Instance.GetReward(result);

        // 알림 팝업 추가
        if (null != resultList)
        {
            DialogDataReward dialogData = new DialogDataReward(
                "special_shop_bought",
                resultList.ToArray(),
                10f,
                DialogDataReward.Effect.NONE
            );
            Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
        }

        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.BuySpecialShopItem();
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.BuyShopItem);

        // Marks the item sold out in place without calling Initialize: the tag is shown, the event
        // tag image is dimmed to half brightness and the button stays disabled. The entry is not
        // moved among its siblings here.
        SoldOutTag.gameObject.SetActive(true);
        EventTag.GetComponentInChildren<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        BuyButton.interactable = false;
    }

    /// <summary>
    /// A failed request only re-enables the button so the player can try again.
    /// </summary>
    public void OnFailedBuyItem(JSONObject json)
    {
        BuyButton.interactable = true;
    }
}
