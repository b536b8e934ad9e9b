using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Helpers for building the UI's lists and placing its pop-ups.</summary>
public static class UiHelper
{
	/// <summary>
	/// Shows count items of T under parent, reusing the items already there and making the missing ones from prefab; the items beyond count are switched off.
	/// init is called for each shown item with its index. Returns all the items, shown or not.
	/// </summary>
	public static List<T> GenerateListItemByActivating<T>(this GameObject prefab, Transform parent, int count, Action<T, int> init) where T : Component
	{
		List<T> items = new List<T>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			GameObject child = parent.GetChild(i).gameObject;
			if (child == prefab)
			{
				continue;
			}

			T item = child.GetComponent<T>();
			if (item != null)
			{
				items.Add(item);
			}
		}

		return GenerateListItemByActivating(items, prefab, parent, count, init);
	}

	/// <summary>As above, with the items the caller keeps: the list grows by new items from prefab when it is short, and is returned.</summary>
	public static List<T> GenerateListItemByActivating<T>(List<T> items, GameObject prefab, Transform parent, int count, Action<T, int> init) where T : Component
	{
		if (items == null)
		{
			items = new List<T>();
		}
		items.RemoveAll(item => item == null);

		while (items.Count < count)
		{
			GameObject itemObject = UnityEngine.Object.Instantiate(prefab);
			itemObject.transform.SetParent(parent, false);
			itemObject.transform.localScale = Vector3.one;

			// A prefab without the component (a bare object) gets it, so that each item is a T.
			T item = itemObject.GetComponent<T>();
			if (item == null)
			{
				item = itemObject.AddComponent<T>();
			}
			items.Add(item);
		}

		for (int i = 0; i < items.Count; ++i)
		{
			bool shown = i < count;
			items[i].gameObject.SetActive(shown);
			if (shown && init != null)
			{
				init(items[i], i);
			}
		}

		return items;
	}

	/// <summary>The world position that moves rect (keeping its size) inside boundary; where rect is larger than boundary, their lower left corners meet.</summary>
	public static Vector3 CorrectBoundaryWorldPos(RectTransform boundary, RectTransform rect)
	{
		Vector2 boundaryMin, boundaryMax, rectMin, rectMax;
		GetWorldBounds(boundary, out boundaryMin, out boundaryMax);
		GetWorldBounds(rect, out rectMin, out rectMax);

		Vector3 position = rect.position;
		position.x += Shift(rectMin.x, rectMax.x, boundaryMin.x, boundaryMax.x);
		position.y += Shift(rectMin.y, rectMax.y, boundaryMin.y, boundaryMax.y);
		return position;
	}

	private static float Shift(float min, float max, float boundaryMin, float boundaryMax)
	{
		if (min < boundaryMin || max - min > boundaryMax - boundaryMin)
		{
			return boundaryMin - min;
		}
		if (max > boundaryMax)
		{
			return boundaryMax - max;
		}
		return 0f;
	}

	private static void GetWorldBounds(RectTransform rectTransform, out Vector2 min, out Vector2 max)
	{
		Vector3 scale = Vector3.one;
		for (Transform t = rectTransform; t != null; t = t.parent)
		{
			scale = Vector3.Scale(scale, t.localScale);
		}

		Rect rect = rectTransform.rect;
		Vector3 position = rectTransform.position;
		min = new Vector2(position.x + rect.x * scale.x, position.y + rect.y * scale.y);
		max = new Vector2(min.x + rect.width * scale.x, min.y + rect.height * scale.y);
	}
}
