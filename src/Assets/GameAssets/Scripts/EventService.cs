/*
 * Static lookups that turn an event kind and id into display data from EventManager. They return
 * the title and description, the band label, whether the tag is shown, and a ribbon sprite.
 * Missing info or empty strings come back as string.Empty, so the UI never receives null text.
 */
using Boomlagoon.JSON;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Ignite.DataBind;
using Ignite.DataBind.Data;

public static class EventService
{
    static EventManager.BenefitEventWithInfo.Info GetEventInfo(EventManager.KIND_OF_EVENT type, int id)
    {
        return Singleton.Normal<EventManager>.Instance.GetBenefitEventInfo(type, id);
    }

    public static string GetEventTitleText(EventManager.KIND_OF_EVENT type, int id)
    {
        EventManager.BenefitEventWithInfo.Info info = GetEventInfo(type, id);
        return info == null || string.IsNullOrEmpty(info.Title) ? string.Empty :
            info.Title;
    }

    public static string GetEventDescriptionText(EventManager.KIND_OF_EVENT type, int id)
    {
        EventManager.BenefitEventWithInfo.Info info = GetEventInfo(type, id);
        return info == null || string.IsNullOrEmpty(info.Desc) ? string.Empty :
            info.Desc;
    }

    public static string GetEventBandText(EventManager.KIND_OF_EVENT type, int id)
    {
        // GetEventTitle returns a pair: Value is the band label and Key is the event type used to
        // pick the ribbon image.
        string linkText = Singleton.Normal<EventManager>.Instance.GetEventTitle(type, id).Value;
        return linkText == null || string.IsNullOrEmpty(linkText) ? string.Empty : linkText;
    }

    public static bool GetEventTagActiveState(EventManager.KIND_OF_EVENT type, int id)
    {
        string linkText = Singleton.Normal<EventManager>.Instance.GetEventTitle(type, id).Value;
        // The tag is shown only when the band label is non-empty, which matches the check in
        // GetEventBandText.
        return string.IsNullOrEmpty(linkText) ? false : true;
    }

    public static Sprite GetEventBandImage(EventManager.KIND_OF_EVENT type, int id)
    {
        return GetEventBandImage(Singleton.Normal<EventManager>.Instance.GetEventTitle(type, id).Key);
    }

    public static Sprite GetEventBandImage(string key)
    {
        // Looks up the event type by a string key, then reuses the type-based overload to pick the
        // sprite.
        return GetEventBandImage(Singleton.Normal<EventManager>.Instance.GetEventTitle(key, string.Empty).Key);
    }

    static Sprite GetEventBandImage(EventManager.EVENT_TYPE type)
    {
        // A DISCOUNT event gets the sale ribbon, and every other type, including unknown ones,
        // falls back to the event ribbon.
        switch (type)
        {
            case EventManager.EVENT_TYPE.DISCOUNT:
                return Singleton.Normal<ResourceManager>.Instance.LoadSprite("ui/sale_ribbon");
            default:
                return Singleton.Normal<ResourceManager>.Instance.LoadSprite("ui/event_ribbon");
        }
    }
}
