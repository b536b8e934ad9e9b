using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The numbers that pop over the characters in battle (damage, heals, immunity, evasion). It sits on the object tagged "DamageFontGenerator";
/// each number is a copy of DamageFontPrefab placed at the world position, rising for a while, then switched off for reuse.
/// </summary>
public class DamageFontGenerator : MonoBehaviour
{
	public enum DamageType
	{
		NORMAL,
		CRITICAL,
		HEAL,
		PHYSICS_IMMUNE,
		MAGIC_IMMUNE,
		EVASION,
	}

	// How long a number shows and how far it rises meanwhile (world units; the damage numbers are stacked 0.3 apart).
	private const float FontDuration = 0.8f;
	private const float FontRiseDistance = 0.5f;
	// A critical hit's number is larger.
	private const float CriticalFontScale = 1.5f;

	public Text DamageFontPrefab;

	public void Initialize()
	{
		StopAllCoroutines();
		DamageFontPrefab.gameObject.SetActive(false);
		foreach (Text font in GetComponentsInChildren<Text>(true))
		{
			font.gameObject.SetActive(false);
		}
	}

	public void SpawnDamageFont(string text, Color color, Vector3 position, DamageType type)
	{
		// the numbers shown are switched off when they end, and FreePoolManager hands them out again
		Text font = FreePoolManager.instance.ReuseByPrefab<Text>(DamageFontPrefab.gameObject);
		font.transform.SetParent(transform, false);
		font.text = text;
		font.color = color;
		font.fontSize = type == DamageType.CRITICAL ? Mathf.RoundToInt(DamageFontPrefab.fontSize * CriticalFontScale) : DamageFontPrefab.fontSize;
		font.transform.position = position;

		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Rise(font, position));
		}
		else
		{
			font.gameObject.SetActive(false);
		}
	}

	private IEnumerator Rise(Text font, Vector3 start)
	{
		float elapsed = 0f;
		while (elapsed < FontDuration)
		{
			elapsed += Time.deltaTime;
			font.transform.position = start + Vector3.up * (FontRiseDistance * Mathf.Min(elapsed / FontDuration, 1f));
			yield return null;
		}
		font.gameObject.SetActive(false);
	}
}
