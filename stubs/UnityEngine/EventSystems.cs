// Stand-in for the Unity engine: the EventSystems types; pointer input comes from the Player's taps (ExecuteEvents).
using System;
using System.Collections.Generic;
using System.Linq;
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

	/// <summary>
	/// Unity's enum has more members; these three keep Unity's numbers.
	/// </summary>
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

	/// <summary>Sends a tap to an object as the input module would: down, up, then click, each to the object's handlers
	/// (every script on it that takes the event) or, where it has none, to the nearest parent's.</summary>
	public static class ExecuteEvents
	{
		static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
		{
			for (var t = go.transform; t != null; t = t.parent)
			{
				var handlers = t.gameObject.GetComponents<T>().Where(c => !(c is Behaviour) || ((Behaviour)(object)c).isActiveAndEnabled).ToList();
				if (handlers.Count > 0) return handlers;
			}
			return new List<T>();
		}

		/// <summary>A tap on the object: true when something took it.</summary>
		public static bool Tap(GameObject go)
		{
			// No raycast is made: the object takes the tap even when covered or not a raycast
			// target, unlike the input module.
			var data = new PointerEventData { position = go.transform.position, pressPosition = go.transform.position };
			Input.PressPointer();
			var down = Handlers<IPointerDownHandler>(go);
			var up = Handlers<IPointerUpHandler>(go);
			var click = Handlers<IPointerClickHandler>(go);
			foreach (var handler in down) handler.OnPointerDown(data);
			foreach (var handler in up) handler.OnPointerUp(data);
			foreach (var handler in click) handler.OnPointerClick(data);
			return down.Count > 0 || up.Count > 0 || click.Count > 0;
		}
	}
}
