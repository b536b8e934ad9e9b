// Stand-in for Stan's Assets (SA.Pattern): Singleton<T>, the component singleton that the Stan's managers derive from.
using UnityEngine;

namespace SA.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T _instance;

		/// <summary>The live instance: one already in the scene, or else a new object named after T carrying it,
		/// kept over scene loads. A destroyed instance is replaced on the next access.</summary>
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						var go = new GameObject(typeof(T).Name);
						_instance = go.AddComponent<T>();
						DontDestroyOnLoad(go);
					}
				}
				return _instance;
			}
		}
	}
}
