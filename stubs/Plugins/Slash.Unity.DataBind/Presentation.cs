// Stand-in for the Slash data-binding plugin (Slash.Unity.DataBind.Core.Presentation): the context holder that a view
// binds to, the binding that reads a value from the nearest context (or a provider, or a constant), and the provider base.
using System;
using System.Collections.Generic;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

namespace Slash.Unity.DataBind.Core.Presentation
{
	/// <summary>Holds the context of the objects below it.</summary>
	public class ContextHolder : MonoBehaviour
	{
		object _context;

		public event Action<object> ContextChanged;

		/// <summary>The holder on the object or the nearest one above it.</summary>
		public static ContextHolder Of(GameObject go)
		{
			for (var t = go.transform; t != null; t = t.parent)
				foreach (var holder in t.GetComponents<ContextHolder>()) return holder;
			return null;
		}

		public object Context
		{
			get { return _context; }
			set
			{
				if (ReferenceEquals(_context, value)) return;
				_context = value;
				ContextChanged?.Invoke(value);
			}
		}
	}

	public enum DataBindingType { Context, Provider, Constant }

	/// <summary>Where a value comes from: a path in the nearest context, a provider, or a constant.</summary>
	[Serializable]
	public class DataBinding
	{
		public DataBindingType Type = DataBindingType.Context;
		public string Path = "";
		public DataProvider Provider;
		public string Constant = "";

		[NonSerialized] object _value;
		[NonSerialized] Action _stop;
		[NonSerialized] ContextHolder _holder;

		public event Action<object> ValueChanged;

		public T GetValue<T>()
		{
			if (_value is T) return (T)_value;
			if (_value == null) return default(T);
			return (T)System.Convert.ChangeType(_value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Starts reading the value for the object that holds this binding.</summary>
		public void Init(GameObject owner)
		{
			Deinit();
			switch (Type)
			{
				case DataBindingType.Constant:
					Set(Constant);
					break;
				case DataBindingType.Provider:
					if (Provider == null) break;
					Action<object> changed = Set;
					Provider.ValueChanged += changed;
					_stop = () => Provider.ValueChanged -= changed;
					Set(Provider.Value);
					break;
				default:
					_holder = ContextHolder.Of(owner);
					if (_holder == null) break;
					_holder.ContextChanged += OnContextChanged;
					OnContextChanged(_holder.Context);
					break;
			}
		}

		public void Deinit()
		{
			if (_stop != null) { _stop(); _stop = null; }
			if (_holder != null) { _holder.ContextChanged -= OnContextChanged; _holder = null; }
		}

		void OnContextChanged(object context)
		{
			if (_stop != null) { _stop(); _stop = null; }
			var c = context as Context;
			if (c != null && Path.Length > 0) _stop = c.RegisterListener(Path, Set);
			else Set(Path.Length == 0 ? context : null);
		}

		void Set(object value)
		{
			_value = value;
			ValueChanged?.Invoke(value);
		}
	}

	/// <summary>Gives a value that bindings can read and watch.</summary>
	public abstract class DataProvider : MonoBehaviour
	{
		readonly List<DataBinding> _bindings = new List<DataBinding>();

		public event Action<object> ValueChanged;

		public abstract object Value { get; }

		/// <summary>Watches a binding this provider reads from: its changes make the provider update.</summary>
		protected void AddBinding(DataBinding binding)
		{
			if (binding == null) return;
			_bindings.Add(binding);
			binding.ValueChanged += v => UpdateValue();
			binding.Init(gameObject);
		}

		protected abstract void UpdateValue();

		protected void OnValueChanged(object newValue) { ValueChanged?.Invoke(newValue); }
	}
}

namespace Slash.Unity.DataBind.Core.Utils
{
	/// <summary>Named by usings only.</summary>
	internal static class Utils { }
}
