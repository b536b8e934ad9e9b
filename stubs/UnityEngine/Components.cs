// Stand-in for the Unity engine: cameras, renderers, animators and sound keep the state the code sets; nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		/// <summary>The camera tagged MainCamera.</summary>
		public static Camera main { get { return GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>(); } }

		/// <summary>Nothing is drawn, so the screen and the world share their coordinates.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class Renderer : Component
	{
		public Material material { get; set; } = new Material();
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
		public Color color { get; set; } = Color.white;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

		public bool isInitialized { get { return isActiveAndEnabled; } }

		public static int StringToHash(string name) { return name.GetHashCode(); }

		public void SetTrigger(string name) { _parameters[name] = true; }
		public void SetFloat(int id, float value) { _parameters[id.ToString()] = value; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>A curve as the inspector would keep it; no scene file gives it keys here, and a curve without keys is 0.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public float Evaluate(float time) { return 0f; }
	}
}
