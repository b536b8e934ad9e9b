// Stand-in for the Unity engine (UnityEngine.Object): identity, destroyed-equals-null, Instantiate and Find, and the
// asset types, which are blank: no image is decoded, no sound played, no font drawn.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		[NonSerialized] internal bool _destroyed;
		[NonSerialized] readonly int _id = ++_nextId;
		[NonSerialized] string _name = "";

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }

		public int GetInstanceID() { return _id; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null) return IsNull(this);
			var o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}

		public override int GetHashCode() { return _id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj); }

		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// On a child object, this stub marks the child's root to be kept across loads, whereas
			// Unity's DontDestroyOnLoad works only on root objects (or components on them) and
			// warns for any other.
			if (go != null) go.transform.root.gameObject._keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, Tuple.Create(position, rotation));
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T)).Cast<T>().ToArray(); }
	}

	public class ScriptableObject : Object
	{
		internal static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class Texture : Object
	{
		public int width { get; internal set; } = 1;
		public int height { get; internal set; } = 1;
	}

	public sealed class Texture2D : Texture
	{
		/// <summary>Takes the image's size from a PNG header; nothing is decoded.</summary>
		internal void LoadImage(byte[] data)
		{
			// Only PNG data is read here, and only for its size; other data, JPG included, leaves
			// the size as it was, while Unity's LoadImage decodes both PNG and JPG.
			if (data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; } = new Rect(0, 0, 1, 1);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The pivot argument is ignored here, while Unity keeps it as the sprite's pivot.
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
	}

	public class Material : Object
	{
		public int renderQueue { get; set; } = 3000;
	}

	public sealed class Font : Object
	{
		/// <summary>
		/// The body is empty here; Unity renders the requested characters into the font's texture.
		/// </summary>
		public void RequestCharactersInTexture(string characters) { }
	}

	public sealed class AudioClip : Object { }

	public class TextAsset : Object
	{
		[NonSerialized] byte[] _bytes = new byte[0];

		internal static TextAsset FromBytes(string name, byte[] bytes) { return new TextAsset { name = name, _bytes = bytes }; }

		/// <summary>UTF-8 text, less its byte order mark.</summary>
		internal static string Decode(byte[] bytes)
		{
			var s = System.Text.Encoding.UTF8.GetString(bytes);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}

		public string text { get { return Decode(_bytes); } }
	}
}
