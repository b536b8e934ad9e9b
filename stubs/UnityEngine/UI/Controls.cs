// Stand-in for the Unity engine (UnityEngine.UI): the controls keep their state and raise their events when the
// Player's input reaches them (a tap clicks a Button or flips a Toggle, typed text ends an InputField's edit).
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		Image _image;

		public bool interactable { get; set; } = true;
		public Image image { get { return _image ?? GetComponent<Image>(); } set { _image = value; } }

		public virtual bool IsInteractable() { return interactable; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool _isOn;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public ToggleGroup group { get; set; }

		/// <summary>In an active group, the toggle turned on turns the others off, and the one that is on stays on (its
		/// event is raised again), as Unity's ToggleGroup keeps a tab bar.</summary>
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				if (group != null && group.isActiveAndEnabled && IsActive() && (value || !group.allowSwitchOff && !group.Toggles().Any(t => t._isOn)))
				{
					_isOn = true;
					foreach (var t in group.Toggles()) if (t != this) t.isOn = false;
				}
				onValueChanged.Invoke(_isOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}
	}

	/// <summary>The group of a tab bar's toggles: the active ones whose group it is.</summary>
	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }

		internal Toggle[] Toggles() { return FindObjectsOfType<Toggle>().Where(t => t.group == this && t.IsActive()).ToArray(); }
	}

	public class Slider : Selectable
	{
		float _value, _minValue, _maxValue = 1f;

		public float minValue { get { return _minValue; } set { _minValue = value; Set(_value); } }
		public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value); } }
		public float value { get { return _value; } set { Set(value); } }

		public float normalizedValue
		{
			get { return _minValue == _maxValue ? 0 : Mathf.InverseLerp(_minValue, _maxValue, _value); }
			set { Set(Mathf.Lerp(_minValue, _maxValue, value)); }
		}

		void Set(float input) { _value = Mathf.Clamp(input, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue)); }
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		string _text = "";

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public int characterLimit { get; set; }
		public bool isFocused { get; private set; }
		public bool wasCanceled { get; private set; }

		public string text
		{
			get { return _text; }
			set
			{
				var v = value ?? "";
				_text = characterLimit > 0 && v.Length > characterLimit ? v.Substring(0, characterLimit) : v;
			}
		}

		public void ActivateInputField() { isFocused = true; }

		/// <summary>What the Player's typing does: the field is focused, the text set, and the edit ends (submitted, not canceled).</summary>
		public void Type(string value)
		{
			if (!IsInteractable()) return;
			isFocused = true;
			wasCanceled = false;
			text = value;
			onEndEdit.Invoke(_text);
			isFocused = false;
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public Vector2 velocity { get; set; }
	}
}
