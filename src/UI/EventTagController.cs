using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The event band (sale, bonus) on a price or an item: shown with the event's band text and ribbon while a server event (EventManager) covers it, hidden otherwise.
/// </summary>
public class EventTagController : MonoBehaviour
{
	public Text BandText;
	public Image BandImage;

	/// <summary>The band of an event on a constant value (a cost key such as "evolve_gem_price"); returns whether one is shown.</summary>
	public bool SetEventTag(string key)
	{
		KeyValuePair<EventManager.EVENT_TYPE, string> eventTitle = Singleton.Normal<EventManager>.Instance.GetEventTitle(key, string.Empty);
		if (!Show(eventTitle.Value))
		{
			return false;
		}

		BandImage.sprite = EventService.GetEventBandImage(key);
		return true;
	}

	/// <summary>The band of an event on one thing of a kind (a quest, a shop item, an artifact, a rebirth by its index).</summary>
	public void SetEventTag(EventManager.KIND_OF_EVENT kind, int id = 0)
	{
		KeyValuePair<EventManager.EVENT_TYPE, string> eventTitle = Singleton.Normal<EventManager>.Instance.GetEventTitle(kind, id);
		if (Show(eventTitle.Value))
		{
			BandImage.sprite = EventService.GetEventBandImage(kind, id);
		}
	}

	// the band's text and ribbon are turned off, not the tag's object: callers still find and grey its image
	private bool Show(string band)
	{
		bool shown = !string.IsNullOrEmpty(band);
		BandImage.enabled = BandText.enabled = shown;
		if (shown)
		{
			BandText.text = band.ToLocalized(band);
		}
		return shown;
	}
}
