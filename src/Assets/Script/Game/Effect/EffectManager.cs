using UnityEngine;

/// <summary>
/// Plays the battle's visual effects: each key is a prefab under prefabs/effects/ whose copy carries an EffectController.
/// An empty key plays nothing (null).
/// </summary>
public static class EffectManager
{
	/// <summary>
	/// The key fills the path, e.g. "hit" → effects/hit.
	/// </summary>
	private const string EffectPrefabPath = "effects/{0}";

	/// <summary>The effect on the character (it moves with it and goes with it), played at speed times its pace.</summary>
	public static EffectController CreateEffect(string key, CharacterBase target, float speed = 1f)
	{
		if (target == null)
		{
			return null;
		}
		// Placed at the character's GetPosition and sped up by the caller's speed; the other
		// overloads use speed 1.
		return Spawn(key, target.transform, target.GetPosition(), speed);
	}

	/// <summary>The effect on the transform (it moves with it).</summary>
	public static EffectController CreateEffect(string key, Transform target)
	{
		if (target == null)
		{
			return null;
		}
		return Spawn(key, target, target.position, 1f);
	}

	/// <summary>The effect at a point of the world.</summary>
	public static EffectController CreateEffect(string key, Vector3 position)
	{
		return Spawn(key, null, position, 1f);
	}

	private static EffectController Spawn(string key, Transform parent, Vector3 position, float speed)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		GameObject prefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab(string.Format(EffectPrefabPath, key));
		if (prefab == null)
		{
			Debug.LogWarning("Effect not found : " + key);
			return null;
		}

		GameObject instance = Object.Instantiate(prefab) as GameObject;
		// Named after the key, so the instance shows by that name.
		instance.name = key;
		if (parent != null)
		{
			// Parenting keeps the world pose; the position set below is also in world space, and
			// the effect follows the parent afterwards.
			instance.transform.SetParent(parent, true);
		}
		instance.transform.position = position;

		EffectController effect = instance.GetComponent<EffectController>();
		if (effect == null)
		{
			// A prefab without the script gets one, with the default life time of 2 seconds.
			effect = instance.AddComponent<EffectController>();
		}
		effect.Play(speed);
		return effect;
	}
}
