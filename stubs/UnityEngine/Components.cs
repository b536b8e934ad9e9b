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

		/// <summary>The controller asset: the clips its states play.</summary>
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		/// <summary>Sets the trigger; where the controller has a clip of the trigger's name, its state plays that clip, whose
		/// events call their functions on the object's scripts at their times (on the frame clock, while the object is active).</summary>
		public void SetTrigger(string name)
		{
			_parameters[name] = true;
			var clip = runtimeAnimatorController == null ? null : System.Array.Find(runtimeAnimatorController.animationClips, c => c.name == name);
			var host = System.Array.Find(GetComponents<MonoBehaviour>(), m => m.isActiveAndEnabled);
			if (clip != null && host != null) host.StartCoroutine(Play(clip));
		}

		System.Collections.IEnumerator Play(AnimationClip clip)
		{
			float at = 0;
			foreach (var e in clip.events)
			{
				if (e.time > at) yield return new WaitForSeconds(e.time - at);
				at = e.time;
				foreach (var script in GetComponents<MonoBehaviour>()) Messages.Call(script, e.functionName);
			}
		}
		public void SetFloat(int id, float value) { _parameters[id.ToString()] = value; }
	}

	/// <summary>An animation clip as its asset holds it: the events its timeline calls, in the order of their times.</summary>
	public sealed class AnimationClip : Object
	{
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	/// <summary>An animator's controller asset: the clips of its states.</summary>
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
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
