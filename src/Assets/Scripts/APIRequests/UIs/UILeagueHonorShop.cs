/*
 * Opens the honor shop panel and fills its grid with one item row for each id in the given list.
 * The back button hides the panel again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class UILeagueHonorShop : MonoBehaviour
{
	public RectTransform HonorShopGrid;
	public UIHonorShopItemList HonorShopItemListPrefab;
	private void Start()
	{
	}
	public void Initialize(List<int> honorshopIDList)
	{
		base.gameObject.SetActive(true);
		// UiHelper makes Count rows from the prefab under the grid. Each row receives the id at
		// its index.
		UiHelper.GenerateListItemByActivating<UIHonorShopItemList>(this.HonorShopItemListPrefab.gameObject, this.HonorShopGrid, honorshopIDList.Count, delegate(UIHonorShopItemList elem, int idx)
		{
			elem.Initialize(honorshopIDList[idx]);
		});
	}
	public void OnClickBackButton()
	{
		base.gameObject.SetActive(false);
	}
}
