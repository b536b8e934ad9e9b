/*
 * Data for the package info dialog: shop item id, name, optional image info, cost text shown as
 * given, and a callback that receives whether the purchase succeeded.
 */
using System;
using UnityEngine;

public class DialogDataPakageItemInfo : DialogData
{
    public int ShopItemID { get; private set; }
    public string PackageName { get; private set; }
    public PlayerData.ShopInfoWithImage ShopInfo { get; private set; }
    public string Cost { get; private set; }
    public Action<bool> CallBack { get; private set; }

    public DialogDataPakageItemInfo(int shopItemId, string packageName, PlayerData.ShopInfoWithImage shopInfo, string cost, Action<bool> callBack) : base(DialogType.PackageItemInfo)
    {
        ShopItemID = shopItemId;
        PackageName = packageName;
        ShopInfo = shopInfo;
        Cost = cost;
        CallBack = callBack;
    }
}
