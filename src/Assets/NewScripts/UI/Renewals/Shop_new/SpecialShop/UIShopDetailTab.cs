/*
 * Tags a shop detail tab with one of three categories: premium, gem or item.
 */
using UnityEngine;

public class UIShopDetailTab : MonoBehaviour
{
    public enum Type
    {
        PREMIUM,
        GEM,
        ITEM
    }

    public Type CurrentShopType;

    public void OnEnter()
    {

    }

    public void OnExit()
    {

    }

    public void OnClickItem()
    {

    }
}
