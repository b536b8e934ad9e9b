/// <summary>
/// One kind of battle BattleManager runs (normal stages, the daily dungeon, a league duel, the intro): it sets each battle up
/// (OnBattleFirstStartStage), starts the fight (OnConflict) and decides what comes after it ends (OnBattleEnd).
/// </summary>
public abstract class BattleState
{
	public enum Type
	{
		NONE,
		NORMAL,
		DUNGEON,
		LEAGUE,
		INTRO,
	}

	public enum ResultType
	{
		ENEMYPARTY_EXTERMINATE,
		PLAYERPARTY_EXTERMIANTE,
		TIMEOVER,
		REBIRTH,
	}

	protected BattleManager _battleOwner;

	// set by the states whose battle can end only once (dungeon, league)
	protected bool _battleEnded;

	protected BattleState()
	{
		_battleOwner = Singleton.MonoBehaviour<BattleManager>.Instance;
	}

	/// <summary>Sets a battle up, the first time and each time the camera comes back (BATTLE_START).</summary>
	public virtual void OnBattleFirstStartStage()
	{
		_battleEnded = false;
	}

	public virtual void OnBattleEnd(ResultType result)
	{
	}

	public abstract int GetStage();

	/// <summary>Called when BattleManager leaves this state for another.</summary>
	public abstract void OnBattleChanged();

	/// <summary>Called when the parties meet and the fight starts.</summary>
	internal abstract void OnConflict();

	public virtual void OnResetBattle()
	{
	}

	public bool GetBattleEnd()
	{
		return _battleEnded;
	}
}
