/*
 * Base for hero detail tabs. Active(true) shows the tab, subscribes DrawUI to the hero's
 * NotifyDataChanged and draws it once; a repeated Active(true) does nothing. Active(false) always
 * hides the tab and unsubscribes.
 */
using UnityEngine;

public abstract class HeroDetailTabBase : MonoBehaviour
{
	UIToggleImageController _toggle;

	bool _activeState = false;

	public void Active(bool isActive, HirableHeroData _heroData)
	{
		if (isActive == true && _activeState == false)
		{
			this.gameObject.SetActive(true);
			OnActive(_heroData);
			DrawUI(_heroData);
		}
		else if (isActive == false)
		{
			this.gameObject.SetActive(false);
			OnDeactive(_heroData);
		}

		_activeState = isActive;
	}

	public virtual void Init(DialogDataHeroDetail data)
	{
	}

	protected abstract void DrawUI(HirableHeroData data);
	
	protected virtual void OnActive(HirableHeroData data)
	{
		// Removing first keeps DrawUI subscribed only once, even if OnActive runs twice.
		data.NotifyDataChanged -= DrawUI;
		data.NotifyDataChanged += DrawUI;
	}

	protected virtual void OnDeactive(HirableHeroData data)
	{
		data.NotifyDataChanged -= DrawUI;
	}
}
