using UnityEngine;
using System.Reflection;
using System.Collections.Generic;

namespace Singleton
{
	/// <summary>
	/// Holds one instance per type, on a single SingletonManager object. Entries are keyed by the
	/// short type name, so same-named types in different namespaces share one entry.
	/// </summary>
	public class Manager : MonoBehaviour
	{
		public static bool IsShuttingDown = false;

		private static Manager _instance = null;
		private Dictionary<string, object> _instances = new Dictionary<string, object>();

		internal static Manager Instance
		{
			get
			{
				// Once quitting has begun, this returns null instead of creating a new object
				// during teardown.
				if (IsShuttingDown) return null;
				// _instance가 할당되지 않았다면
				if (_instance == null)
				{
					// "SingletonManager" 이름의 오브젝트를 생성한 후 Manager 스크립트를 할당
					GameObject obj = GameObject.Find("SingletonManager");
					if (null == obj)
						obj = new GameObject("SingletonManager");
					// Reuses a Manager already on the found object before adding a second one.
					_instance = obj.GetComponent<Manager>();
					if (_instance == null)
						_instance = obj.AddComponent<Manager>();
				}
				// _instance가 할당되어 있다면 할당된 _instance를 바로 리턴
				return _instance;
			}
		}

		private void Awake()
		{
			// Keeps this object, and every component added to it, alive across scene loads.
			DontDestroyOnLoad(gameObject);
		}

		private void OnApplicationQuit()
		{
			IsShuttingDown = true;
		}

		void OnDestroy()
		{
			// Clears the cache and the static reference, so the next Instance access starts again
			// from scratch.
			if (_instance != null)
			{
				_instance._instances.Clear();
				_instance = null;
			}
		}

		// 일반 Normal
		public T GetNormal<T>()
			where T : class, new()
		{
			string sName = typeof(T).Name;
			if (false == _instances.ContainsKey(sName))
			{
				// T must derive from Normal<T>. Otherwise the cast gives null and the Instantiate
				// call throws.
				_instances[sName] = new T();
				(_instances[sName] as Normal<T>).Instantiate();
			}
			return _instances[sName] as T;
		}

		// MonoBehaviour
		public T GetComp<T>()
			where T : MonoBehaviour
		{
			string sName = typeof(T).Name;

			// FindObjectOfType skips inactive objects, so a disabled T elsewhere leads to a new
			// component here.
			if (false == _instances.ContainsKey(sName))
			{
				// 여러 개 존재할 수 있는 상황을 검색해서 T타입의 컴포넌트가 존재하는지 알아낸다.
				T _retInstance = FindObjectOfType(typeof(T)) as T;

				// T타입의 컴포넌트가 없을 경우
				if (null == _retInstance)
				{
					// 현재 GameObject에 T타입의 컴포넌트를 추가하고 _instances에 추가
					_retInstance = gameObject.AddComponent(typeof(T)) as T;
					_instances[sName] = _retInstance;
				}
				// T타입의 컴포넌트가 이미 존재하나, 다른 객체에 존재하는 경우
				// 객체 내부 변수 그대로 복사하여 현재 객체에 생성하고, 이전 객체 파괴
				else if (_retInstance.gameObject != gameObject)
				{
					// A T found on another object is moved here: it is copied, then its whole
					// GameObject is destroyed along with everything else on it.
					System.Type _retInstanceType = _retInstance.GetType();
					T copiedComponent = gameObject.AddComponent(_retInstanceType) as T;

					// T 타입 객체에 있는 public 필드를 _retInstance -> copiedComponent 복사
					FieldInfo[] fields = _retInstanceType.GetFields();
					// Only public fields are copied. Properties and non-public state start at
					// their defaults on the copy.
					for (int i = 0; i < fields.Length; ++i)
					{
						fields[i].SetValue(copiedComponent, fields[i].GetValue(_retInstance));
					}
					// 이전 객체는 파괴
					Destroy(_retInstance.gameObject);

					// Caches the copy, not the original that is being destroyed.
					_instances[sName] = copiedComponent as T;
				}
				// T타입의 컴포넌트가 현재 객체에 존재하는 경우
				else
					_instances[sName] = _retInstance;

				(_instances[sName] as MonoBehaviour<T>).Instantiate();
			}
			return _instances[sName] as T;
		}

		public void Destroy<T>()
		{
			// A component type keeps its entry while this object still has one. Every other type
			// is dropped from the cache.
			if (false == typeof(Component).IsAssignableFrom(typeof(T)) || null == GetComponent<T>())
				_instances.Remove(typeof(T).Name);
		}
	}

	public class Normal<T>
		where T : class, new()
	{
		public static T Instance
		{
			get
			{
				// Null once quitting has begun, so callers must handle a null Instance.
				Manager mgr = Manager.Instance;
				if (null == mgr)
					return null;
				return Manager.Instance.GetNormal<T>();
			}
		}

		public virtual void Instantiate() { }

		public void Destroy()
		{
			Manager.Instance.Destroy<T>();
		}
	}

	public class MonoBehaviour<T> : MonoBehaviour
		where T : MonoBehaviour
	{
		/// <summary>
		/// Null once quitting has begun, so callers must handle a null Instance.
		/// </summary>
		public static T Instance
		{
			get
			{
				Manager mgr = Manager.Instance;
				if (null == mgr)
					return null;
				return Manager.Instance.GetComp<T>();
			}
		}

		public virtual void Instantiate() { }

		/// <summary>
		/// Removes the cached entry when the component goes away, unless the Manager is already
		/// gone or shutting down.
		/// </summary>
		private void OnDestroy()
		{
			Manager mgr = Manager.Instance;
			if (null != mgr)
				Manager.Instance.Destroy<T>();

		}
	}
}
