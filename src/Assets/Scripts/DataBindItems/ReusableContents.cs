using System.Collections.Generic;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;

/// <summary>
/// A list that reuses its rows: one row (a copy of the first child) a context, each holding its context for its view;
/// rows past the contexts are switched off.
/// </summary>
public class ReusableContents : MonoBehaviour
{
	private readonly List<Context> _contexts = new List<Context>();

	public void ClearContext()
	{
		_contexts.Clear();
	}

	public void AddContext(Context context)
	{
		_contexts.Add(context);
	}

	public void RemoveContext(Context context)
	{
		_contexts.Remove(context);
	}

	public void UpdateItems()
	{
		for (int i = 0; i < _contexts.Count; i++)
		{
			GameObject row;
			if (i < transform.childCount)
			{
				row = transform.GetChild(i).gameObject;
			}
			else
			{
				row = transform.childCount > 0 ? (GameObject)Instantiate(transform.GetChild(0).gameObject) : new GameObject("Item");
				row.name = "Item" + i;
				row.transform.SetParent(transform, false);
			}
			var holder = row.GetComponent<ContextHolder>() ?? row.AddComponent<ContextHolder>();
			holder.Context = _contexts[i];
			row.SetActive(true);
		}
		for (int i = _contexts.Count; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}
}
