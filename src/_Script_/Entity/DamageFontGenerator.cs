using System.Collections;
using System.Collections.Generic;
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

	private readonly List<Text> _fonts = new List<Text>();

	public void Initialize()
	{
		StopAllCoroutines();
		DamageFontPrefab.gameObject.SetActive(false);
		for (int i = 0; i < _fonts.Count; ++i)
		{
			if (_fonts[i] != null)
			{
				_fonts[i].gameObject.SetActive(false);
			}
		}
	}

	public void SpawnDamageFont(string text, Color color, Vector3 position, DamageType type)
	{
		Text font = GetFreeFont();
		font.text = text;
		font.color = color;
		font.fontSize = type == DamageType.CRITICAL ? Mathf.RoundToInt(DamageFontPrefab.fontSize * CriticalFontScale) : DamageFontPrefab.fontSize;
		font.transform.position = position;
		font.gameObject.SetActive(true);

		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Rise(font, position));
		}
		else
		{
			font.gameObject.SetActive(false);
		}
	}

	private Text GetFreeFont()
	{
		_fonts.RemoveAll(font => font == null);
		Text free = _fonts.Find(font => !font.gameObject.activeSelf);
		if (free == null)
		{
			free = Instantiate(DamageFontPrefab);
			free.name = DamageFontPrefab.name;
			free.transform.SetParent(transform, false);
			_fonts.Add(free);
		}
		return free;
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
