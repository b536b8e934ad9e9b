using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A playing effect (EffectManager.CreateEffect). It removes itself after its life time (at its speed);
/// one with no life time plays until Remove (the effects that last as long as a buff, a projectile or a skill).
/// </summary>
public class EffectController : MonoBehaviour
{
	// seconds at speed 1; 0 or less: until removed
	[SerializeField]
	private float _lifeTime = 2f;

	private float _speed = 1f;

	public void Play(float speed)
	{
		// Zero or negative speed counts as 1, which keeps the division below away from zero; e.g.
		// life 2 s at speed 2 ends after 1 s.
		_speed = speed > 0f ? speed : 1f;
		// A coroutine cannot start on an inactive object, so such an effect stays until Remove.
		if (_lifeTime > 0f && gameObject.activeInHierarchy)
		{
			StartCoroutine(LifeSequence());
		}
	}

	private IEnumerator LifeSequence()
	{
		yield return new WaitForSeconds(_lifeTime / _speed);
		Remove();
	}

	public void Remove()
	{
		// A destroyed component compares equal to null, so a second Remove, e.g. the timer after
		// KillEffect, does nothing.
		if (this == null)
		{
			return;
		}
		Destroy(gameObject);
	}

	/// <summary>Removes every effect of the list and empties it.</summary>
	public static void KillEffect(List<EffectController> effects)
	{
		if (effects == null)
		{
			return;
		}

		for (int i = 0; i < effects.Count; ++i)
		{
			// Destroyed entries compare equal to null and are skipped.
			if (effects[i] != null)
			{
				effects[i].Remove();
			}
		}
		effects.Clear();
	}
}
