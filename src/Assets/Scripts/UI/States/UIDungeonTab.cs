/*
 * Base for the dungeon tab's auto-enter states. All states share one static UIComponentDungeonTab,
 * which must be set before any state runs.
 */
using UnityEngine;

public abstract class UIDungeonTabState
{
	public enum State
	{
		None,
		Normal,
        WaitForMakeParty,
        WaitForTicketCharge,
        WaitForCountDown,
        WaitForEnterRequest,
        WaitForBattleFinish,
	}

    public enum DungeonTabEvent
    {
        AutoEnterToggleOn,
        AutoEnterToggleOff,
        MadeParty,
        TouchScreen,
    }


    public    static UIComponentDungeonTab _dungeonTab;

    /// <summary>
    /// A coroutine a state started on the tab. OnExit stops it and clears it so the next OnEnter
    /// can start a new one.
    /// </summary>
    protected Coroutine      _coroutine;

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
		if( _coroutine != null )
		{
			_dungeonTab.StopCoroutine( _coroutine );
            _coroutine = null;
		}
    }

    public virtual bool OnEvent( DungeonTabEvent dungeonTabEvent )
    {
        // Turning auto-enter off returns to Normal from any state that defers to this base, and
        // true means the event was handled.
        if( dungeonTabEvent == DungeonTabEvent.AutoEnterToggleOff )
		{
			_dungeonTab.ChangeState(State.Normal);
			return true;
		}

		return false;
    }
}
