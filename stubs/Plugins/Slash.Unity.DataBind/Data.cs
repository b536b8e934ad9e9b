// Stand-in for the Slash data-binding plugin (Slash.Unity.DataBind.Core.Data): observable values, collections and the
// context, which reads, writes and watches its values by dotted path ("Guild.Name", "Items.0.Level"). A path segment
// reaches a Property<T> backing field named after it ("Name" -> field nameProperty), else a plain C# property or field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Slash.Unity.DataBind.Core.Data
{
	/// <summary>Something whose value can be watched.</summary>
	public interface IObservableValue
	{
		object Value { get; set; }

		event Action<object> ValueChanged;
	}

	public class Property : IObservableValue
	{
		object _value;

		public Property() { }

		public Property(object value) { _value = value; }

		public event Action<object> ValueChanged;

		public object Value
		{
			get { return _value; }
			set
			{
				if (Equals(_value, value)) return;
				_value = value;
				ValueChanged?.Invoke(value);
			}
		}
	}

	public class Property<T> : Property
	{
		public Property() : base(default(T)) { }

		public new T Value
		{
			get { var v = base.Value; return v == null ? default(T) : (T)v; }
			set { base.Value = value; }
		}
	}

	/// <summary>A collection that tells its listeners of every change.</summary>
	public abstract class Collection : IEnumerable
	{
		public event Action<object, int> ItemAdded;
		public event Action<object> ItemRemoved;
		public event Action Cleared;

		public abstract int Count { get; }

		protected abstract IEnumerator GetItems();

		IEnumerator IEnumerable.GetEnumerator() { return GetItems(); }

		internal abstract object ItemAt(int index);

		protected void OnItemAdded(object item, int index) { ItemAdded?.Invoke(item, index); }

		protected void OnItemRemoved(object item) { ItemRemoved?.Invoke(item); }

		protected void OnCleared() { Cleared?.Invoke(); }
	}

	public class Collection<T> : Collection, IList<T>
	{
		readonly List<T> _items = new List<T>();

		public override int Count { get { return _items.Count; } }

		public bool IsReadOnly { get { return false; } }

		public T this[int index]
		{
			get { return _items[index]; }
			set
			{
				var old = _items[index];
				_items[index] = value;
				OnItemRemoved(old);
				OnItemAdded(value, index);
			}
		}

		internal override object ItemAt(int index) { return _items[index]; }

		public void Add(T item)
		{
			_items.Add(item);
			OnItemAdded(item, _items.Count - 1);
		}

		public void Insert(int index, T item)
		{
			_items.Insert(index, item);
			OnItemAdded(item, index);
		}

		public bool Remove(T item)
		{
			if (!_items.Remove(item)) return false;
			OnItemRemoved(item);
			return true;
		}

		public void RemoveAt(int index) { Remove(_items[index]); }

		public void Clear()
		{
			_items.Clear();
			OnCleared();
		}

		public bool Contains(T item) { return _items.Contains(item); }

		public int IndexOf(T item) { return _items.IndexOf(item); }

		public void CopyTo(T[] array, int arrayIndex) { _items.CopyTo(array, arrayIndex); }

		public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }

		protected override IEnumerator GetItems() { return _items.GetEnumerator(); }
	}

	/// <summary>The data a view binds to.</summary>
	public class Context
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

		/// <summary>The value at the dotted path; null where the path leads nowhere.</summary>
		public object GetValue(string path)
		{
			object node = this;
			foreach (var name in path.Split('.'))
			{
				if (node == null) return null;
				node = Child(node, name);
			}
			var observable = node as IObservableValue;
			return observable != null ? observable.Value : node;
		}

		/// <summary>Sets the value at the dotted path: through the C# property's setter (of any access) where it has one,
		/// so that what the context does on a change runs, else a Property's value or a field.</summary>
		public void SetValue(string path, object value)
		{
			var dot = path.LastIndexOf('.');
			var owner = dot < 0 ? this : GetValue(path.Substring(0, dot));
			var name = path.Substring(dot + 1);
			if (owner == null) return;
			var p = owner.GetType().GetProperty(name, Members);
			if (p != null && p.SetMethod != null) { p.SetValue(owner, Convert(value, p.PropertyType)); return; }
			var observable = Backing(owner, name);
			if (observable != null) { observable.Value = Convert(value, ValueType(observable)); return; }
			var f = owner.GetType().GetField(name, Members);
			if (f != null) f.SetValue(owner, Convert(value, f.FieldType));
		}

		/// <summary>Calls onChange with the value at the path now and each time it changes, also when a context on the way
		/// is replaced. Gives what stops the listening.</summary>
		public Action RegisterListener(string path, Action<object> onChange)
		{
			var watch = new Watch(this, path.Split('.'), onChange);
			watch.Attach();
			return watch.Detach;
		}

		static Type ValueType(IObservableValue observable)
		{
			for (var t = observable.GetType(); t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Property<>)) return t.GetGenericArguments()[0];
			return typeof(object);
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.Parse(type, value.ToString());
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>The Property behind the name: the field "nameProperty" (the name with a small first letter).</summary>
		internal static IObservableValue Backing(object owner, string name)
		{
			if (name.Length == 0) return null;
			var field = owner.GetType().GetField(char.ToLowerInvariant(name[0]) + name.Substring(1) + "Property", Members)
				?? owner.GetType().GetField(name + "Property", Members);
			for (var t = owner.GetType().BaseType; field == null && t != null; t = t.BaseType)
				field = t.GetField(char.ToLowerInvariant(name[0]) + name.Substring(1) + "Property", Members);
			return field == null ? null : field.GetValue(owner) as IObservableValue;
		}

		/// <summary>One step of a path: a collection's item by index, a Property (as itself, to be watched), a C# property or a field.</summary>
		internal static object Child(object node, string name)
		{
			var observable = node as IObservableValue;
			if (observable != null) node = observable.Value;
			if (node == null) return null;
			int index;
			var collection = node as Collection;
			if (collection != null && int.TryParse(name, out index)) return index >= 0 && index < collection.Count ? collection.ItemAt(index) : null;
			var list = node as IList;
			if (list != null && int.TryParse(name, out index)) return index >= 0 && index < list.Count ? list[index] : null;
			var backing = Backing(node, name);
			if (backing != null) return backing;
			var p = node.GetType().GetProperty(name, Members);
			if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(node);
			var f = node.GetType().GetField(name, Members);
			return f == null ? null : f.GetValue(node);
		}

		/// <summary>Listens along a path: to each Property on the way, re-attaching below one that changes.</summary>
		class Watch
		{
			readonly Context _root;
			readonly string[] _names;
			readonly Action<object> _onChange;
			readonly List<Action> _detach = new List<Action>();

			public Watch(Context root, string[] names, Action<object> onChange)
			{
				_root = root;
				_names = names;
				_onChange = onChange;
			}

			public void Attach()
			{
				Detach();
				object node = _root;
				foreach (var name in _names)
				{
					node = node == null ? null : Child(node, name);
					var observable = node as IObservableValue;
					if (observable != null)
					{
						Action<object> changed = v => Attach();
						observable.ValueChanged += changed;
						_detach.Add(() => observable.ValueChanged -= changed);
					}
				}
				var last = node as IObservableValue;
				_onChange(last != null ? last.Value : node);
			}

			public void Detach()
			{
				foreach (var d in _detach) d();
				_detach.Clear();
			}
		}
	}
}
