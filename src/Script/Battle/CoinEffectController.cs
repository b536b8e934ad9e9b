using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gold coins a beaten enemy drops in the normal battle. They fall to the ground and wait there; a touch near a coin,
/// or the battle moving on (StartMoveAllCoins), sends coins to the gold counter, and each coin gives its gold when it arrives.
/// </summary>
public static class CoinEffectController
{
	// Coins land up to CoinScatterX (world units) left or right of where the enemy fell, CoinDropTime seconds after.
	private const float CoinScatterX = 0.5f;
	private const float CoinDropTime = 0.4f;
	// A touch picks up the coins within CoinTouchRadius (world units); a picked coin reaches the gold counter CoinMoveTime seconds later.
	private const float CoinTouchRadius = 0.5f;
	private const float CoinMoveTime = 0.5f;

	private class Coin
	{
		public Vector3 Position;
		public double Value;
		public bool IsMoving;
	}

	private static readonly List<Coin> _coins = new List<Coin>();

	/// <summary>count coins, each worth value gold, fall from position to the ground at groundPos (y).</summary>
	public static void GenerateCoin(Vector3 position, float groundPos, double value, int count)
	{
		for (int i = 0; i < count; ++i)
		{
			Coin coin = new Coin();
			coin.Position = position;
			coin.Value = value;
			_coins.Add(coin);

			Vector3 landing = new Vector3(position.x + UnityEngine.Random.Range(-CoinScatterX, CoinScatterX), groundPos, position.z);
			Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(Drop(coin, landing));
		}
	}

	/// <summary>The player touched the battle at that screen position: the coins near it go to the gold counter.</summary>
	public static void TouchCoin(Vector2 touchedPosition)
	{
		Camera camera = Camera.main;
		Vector3 touched = camera != null ? camera.ScreenToWorldPoint(touchedPosition) : (Vector3)touchedPosition;

		for (int i = 0; i < _coins.Count; ++i)
		{
			Coin coin = _coins[i];
			if (!coin.IsMoving && (new Vector2(coin.Position.x - touched.x, coin.Position.y - touched.y)).magnitude <= CoinTouchRadius)
			{
				MoveCoin(coin);
			}
		}
	}

	/// <summary>Every coin still lying (or falling) goes to the gold counter.</summary>
	public static void StartMoveAllCoins()
	{
		for (int i = 0; i < _coins.Count; ++i)
		{
			if (!_coins[i].IsMoving)
			{
				MoveCoin(_coins[i]);
			}
		}
	}

	/// <summary>Every coin not yet collected is worth value gold from now on (a rebirth makes them worthless).</summary>
	public static void SetAllCoinsValue(double value)
	{
		for (int i = 0; i < _coins.Count; ++i)
		{
			_coins[i].Value = value;
		}
	}

	private static void MoveCoin(Coin coin)
	{
		coin.IsMoving = true;
		Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine(MoveToGoldCounter(coin));
	}

	private static IEnumerator Drop(Coin coin, Vector3 landing)
	{
		Vector3 start = coin.Position;
		float elapsed = 0f;
		while (elapsed < CoinDropTime && !coin.IsMoving)
		{
			yield return null;
			elapsed += Time.deltaTime;
			coin.Position = Vector3.Lerp(start, landing, Mathf.Min(elapsed / CoinDropTime, 1f));
		}
	}

	private static IEnumerator MoveToGoldCounter(Coin coin)
	{
		yield return new WaitForSeconds(CoinMoveTime);

		_coins.Remove(coin);
		CollectGold(coin.Value);
	}

	private static void CollectGold(double value)
	{
		// Coins left over from a game scene that is gone give nothing.
		if (value <= 0d || !(SceneController.CurrentSceneController() is GameSceneController))
		{
			return;
		}

		PlayerData playerData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData;
		playerData.SetGold(playerData.Gold + value);
		Singleton.Normal<NotificationCenter>.Instance.PropertyAdded(COST_TYPE.GOLD, value);
		Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.GetGold);
	}
}
