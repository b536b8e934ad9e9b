using UnityEngine;

/// <summary>A cool time on the game's clock (Time.time): it stops while the game is paused and follows the time scale.</summary>
public class GameCoolTimer : CoolTimer
{
	protected override float Now
	{
		get { return Time.time; }
	}
}
