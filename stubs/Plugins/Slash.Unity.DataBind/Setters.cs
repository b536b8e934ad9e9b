// Stand-in for the Slash data-binding plugin (Slash.Unity.DataBind.Foundation.Setters): setters apply their bound
// value to their target when it changes; items setters make and drop an item for each item of a bound collection.
using System.Collections.Generic;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;

namespace Slash.Unity.DataBind.Foundation.Setters
{
	public abstract class SingleSetter<T> : MonoBehaviour
	{
		public DataBinding Data = new DataBinding();

		protected virtual void Awake() { Data.ValueChanged += Apply; }

		protected virtual void Start() { }

		protected virtual void OnEnable() { Data.Init(gameObject); }

		protected virtual void OnDisable() { Data.Deinit(); }

		void Apply(object value) { OnValueChanged(Data.GetValue<T>()); }

		protected abstract void OnValueChanged(T newValue);
	}

	public abstract class ComponentSingleSetter<TComponent, TValue> : SingleSetter<TValue> where TComponent : Component
	{
		public TComponent Target;

		protected override void Awake()
		{
			if (Target == null) Target = GetComponent<TComponent>();
			base.Awake();
		}
	}

	/// <summary>Watches a bound collection: an item added makes CreateItem, one removed RemoveItem, a clear ClearItems.</summary>
	public abstract class ItemsSetter<T> : MonoBehaviour where T : Component
	{
		public DataBinding Data = new DataBinding();
		public T Target;

		Collection _collection;

		protected virtual void Awake()
		{
			if (Target == null) Target = GetComponent<T>();
			Data.ValueChanged += OnCollectionChanged;
		}

		protected virtual void OnEnable() { Data.Init(gameObject); }

		protected virtual void OnDisable() { Data.Deinit(); OnCollectionChanged(null); }

		void OnCollectionChanged(object value)
		{
			if (_collection != null)
			{
				_collection.ItemAdded -= OnItemAdded;
				_collection.ItemRemoved -= OnItemRemoved;
				_collection.Cleared -= OnCleared;
			}
			ClearItems();
			_collection = value as Collection;
			if (_collection != null)
			{
				_collection.ItemAdded += OnItemAdded;
				_collection.ItemRemoved += OnItemRemoved;
				_collection.Cleared += OnCleared;
				int index = 0;
				foreach (var item in _collection) CreateItem(item, index++);
			}
			OnItemsChanged();
		}

		void OnItemAdded(object item, int index) { CreateItem(item, index); OnItemsChanged(); }

		void OnItemRemoved(object item) { RemoveItem(item); OnItemsChanged(); }

		void OnCleared() { ClearItems(); OnItemsChanged(); }

		protected abstract void ClearItems();

		protected abstract void CreateItem(object itemContext, int itemIndex);

		protected abstract void RemoveItem(object itemContext);

		protected virtual void OnItemsChanged() { }
	}

	/// <summary>Makes a copy of the prefab under the target for each item, holding the item as its context; the copy is
	/// named after the prefab and the item's index (Slot0, Slot1, ...).</summary>
	public abstract class GameObjectItemsSetter<T> : ItemsSetter<T> where T : Component
	{
		public GameObject Prefab;

		readonly List<KeyValuePair<object, GameObject>> _items = new List<KeyValuePair<object, GameObject>>();

		protected override void ClearItems()
		{
			foreach (var item in _items) Destroy(item.Value);
			_items.Clear();
		}

		protected override void CreateItem(object itemContext, int itemIndex)
		{
			var go = (GameObject)Instantiate(Prefab);
			go.name = Prefab.name + itemIndex;
			go.transform.SetParent(Target.transform, false);
			var holder = go.GetComponent<ContextHolder>() ?? go.AddComponent<ContextHolder>();
			holder.Context = itemContext;
			_items.Insert(Mathf.Clamp(itemIndex, 0, _items.Count), new KeyValuePair<object, GameObject>(itemContext, go));
		}

		protected override void RemoveItem(object itemContext)
		{
			var i = _items.FindIndex(p => Equals(p.Key, itemContext));
			if (i < 0) return;
			Destroy(_items[i].Value);
			_items.RemoveAt(i);
		}
	}
}
