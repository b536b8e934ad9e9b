using System;
using UnityEngine;

/// <summary>
/// A list that reuses its rows: Init (or SetItemCount) gives the number of data items, SetObject fills a row, Refresh lays the rows out.
/// The content keeps one row per data item, reusing the rows it has and making the missing ones from its first row
/// (or, with no row yet, from a blank prefab); the rows beyond the items are switched off.
/// </summary>
public class UIScrollRect : MonoBehaviour
{
	/// <summary>The object holding the rows.</summary>
	public RectTransform content;

	/// <summary>Fills a row: (row object, row index, data index).</summary>
	public Action<GameObject, int, int> SetObject;

	private int _itemCount;

	/// <summary>A new list of that many items, scrolled back to its top.</summary>
	public void Init(int itemCount)
	{
		SetItemCount(itemCount);
		content.anchoredPosition = Vector2.zero;
	}

	/// <summary>The number of items changes; the scroll position stays.</summary>
	public void SetItemCount(int itemCount)
	{
		_itemCount = Mathf.Max(0, itemCount);
	}

	public void Refresh()
	{
		for (int dataIndex = 0; dataIndex < _itemCount; ++dataIndex)
		{
			GameObject row = dataIndex < content.childCount ? content.GetChild(dataIndex).gameObject : MakeRow();
			row.SetActive(true);

			if (SetObject != null)
			{
				SetObject(row, dataIndex, dataIndex);
			}
		}

		for (int childIndex = _itemCount; childIndex < content.childCount; ++childIndex)
		{
			content.GetChild(childIndex).gameObject.SetActive(false);
		}
	}

	private GameObject MakeRow()
	{
		GameObject template = content.childCount > 0 ? content.GetChild(0).gameObject : Resources.Load<GameObject>(name);
		GameObject row = Instantiate(template);
		row.name = template.name;
		row.transform.SetParent(content, false);
		row.transform.localScale = Vector3.one;
		return row;
	}
}
