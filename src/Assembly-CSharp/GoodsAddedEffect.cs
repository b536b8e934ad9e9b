using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "+amount" that rises from a currency of the HUD when the player gains some (UIComponentPlayerProperties); pooled by FreePoolManager.
/// </summary>
public class GoodsAddedEffect : FreePoolableListComponent<GoodsAddedEffect>
{
	// How long the amount shows, and how far it rises meanwhile (in the HUD's units).
	private const float EffectDuration = 1f;
	private const float RiseDistance = 60f;

	public Text AmountText;

	private Coroutine _effectRoutine;

	public void SpawnEffect(Transform target, Color color, double amount)
	{
		transform.SetParent(target, false);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;

		AmountText.text = string.Format("+{0}", amount.BigNumberToString());
		AmountText.color = color;

		// A hidden HUD shows nothing: the effect goes straight back.
		if (!gameObject.activeInHierarchy)
		{
			ReturnToPool();
			return;
		}

		if (_effectRoutine != null)
		{
			StopCoroutine(_effectRoutine);
		}
		_effectRoutine = StartCoroutine(Rise());
	}

	private IEnumerator Rise()
	{
		float elapsed = 0f;
		while (elapsed < EffectDuration)
		{
			elapsed += Time.deltaTime;
			transform.localPosition = new Vector3(0f, RiseDistance * Mathf.Min(elapsed / EffectDuration, 1f), 0f);
			yield return null;
		}

		_effectRoutine = null;
		ReturnToPool();
	}
}
