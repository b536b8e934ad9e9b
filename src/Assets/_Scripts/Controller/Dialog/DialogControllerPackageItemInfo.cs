/*
 * Package item info dialog with a buy button. Build shows the package image when shop info exists,
 * waiting in a coroutine until its sprite has loaded, and shows the cost text as given. Buying is
 * blocked for a monthly subscription the player already holds. Otherwise a cash cost confirmation
 * is pushed, and confirming starts the store purchase. The purchase result closes this dialog and
 * is passed to the data's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerPackageItemInfo : DialogController
{
    public Image RewardImage;

    public Button ConfirmButton;
    public Text ConfirmButtonText;
    public Text ConfirmCostText;

    private DialogDataPakageItemInfo _data;

    public override void Build(DialogData data)
    {
        if(data.Type != DialogType.PackageItemInfo)
        {
            return;
        }
        _data = data as DialogDataPakageItemInfo;
        if (_data.ShopInfo == null)
        {
            RewardImage.gameObject.SetActive(false);
        }
        else
        {
            RewardImage.gameObject.SetActive(true);
            RewardImage.sprite = null;
            // Fully transparent while the sprite is missing, so the empty Image does not draw a
            // white box before the sprite arrives.
            RewardImage.color = new Color(1f, 1f, 1f, 0f);
            StartCoroutine(SetRewardImage());
        }

        ConfirmButtonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_buy_item");
        ConfirmCostText.text = _data.Cost;
    }

    private IEnumerator SetRewardImage()
    {
        // Polls once per frame until the shop info's sprite is set, with no timeout.
        while (_data.ShopInfo.ImageSprite == null)
            yield return null;

        RewardImage.sprite = _data.ShopInfo.ImageSprite;
        RewardImage.color = new Color(1f, 1f, 1f, 1f);
    }

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.PackageItemInfo);
    }

    public void OnClickBuyPackageItem()
    {
        UISoundController.Play(UISoundType.Button);

        // 추가한 Item이 월간정액 상품인지 체크, 이미 구매한 정액상품인데 또 결제하는경우 안내 메시지
        var itemData = Singleton.Normal<CSVData>.Instance.GetShopItemWithKey(_data.ShopItemID);
        // itemData.Key is the id used for the subscription check and the purchase; itemData.Value
        // holds the item type and name.
        if (itemData.Value.ItemType == CSVData.ShopItemData.Type.MONTHLY_SUBSCRIBE)
        {
            if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.HasPeriodItem(itemData.Key))
            {
                // 메시지 박스
                Singleton.Normal<DialogManager>.Instance.PushFirst(
                    new DialogDataAlert("", errorCode.ErrorMessage(errorCode.Code.can_not_buy_yet))
                    );
                return;
            }
        }

        // Nothing is bought yet; the purchase starts only when the confirmation's callback runs.
        DialogDataConfirmCost confirmDialogData = new DialogDataConfirmCost(
            string.Empty,
            "[" + Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(itemData.Value.Name)+ "]\n\n" + Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("shop_really_buy_item"),
            COST_TYPE.CASH,
            _data.Cost,
            delegate {
                Singleton.MonoBehaviour<Purchaser>.Instance.PurchaseItem(itemData.Key, delegate (bool success)
                {
                    // Closes on success and on failure alike, then reports the outcome if a
                    // callback was supplied.
                    Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.PackageItemInfo);
                    if (_data.CallBack != null)
                        _data.CallBack(success);
                });
            });

        Singleton.Normal<DialogManager>.Instance.PushFirst(confirmDialogData);
    }
}
