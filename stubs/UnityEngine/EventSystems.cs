// Stand-in for the Unity engine: the EventSystems types; pointer input comes from the Player's taps (ExecuteEvents).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour { }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

	public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4 }

	public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers { get; set; } = new List<Entry>();

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (var e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
	}

	/// <summary>Sends a tap to an object as the input module would: down, up, then click, each to the object's handler
	/// or, where it has none, to the nearest parent's.</summary>
	public static class ExecuteEvents
	{
		static T Handler<T>(GameObject go) where T : class, IEventSystemHandler
		{
			for (var t = go.transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.GetComponents<T>())
				{
					var b = c as Behaviour;
					if (b == null || b.isActiveAndEnabled) return c;
				}
			return null;
		}

		/// <summary>A tap on the object: true when something took it.</summary>
		public static bool Tap(GameObject go)
		{
			var data = new PointerEventData { position = go.transform.position, pressPosition = go.transform.position };
			Input.PressPointer();
			var down = Handler<IPointerDownHandler>(go);
			var up = Handler<IPointerUpHandler>(go);
			var click = Handler<IPointerClickHandler>(go);
			if (down != null) down.OnPointerDown(data);
			if (up != null) up.OnPointerUp(data);
			if (click != null) click.OnPointerClick(data);
			return down != null || up != null || click != null;
		}
	}
}
