/*
 * Auto-enter is on but there is no party, so this state shows the checked label until a party is
 * made.
 */
using UnityEngine;

public class UIDungeonTabWaitForMakeParty : UIDungeonTabState 
{
    string strCache_dungeon_auto_enter_checked;

    public UIDungeonTabWaitForMakeParty()
    {
        strCache_dungeon_auto_enter_checked = "dungeon_auto_enter_checked".ToLocalized("[AutoEnter on]");
    }

    public override void OnEnter()
	{
		base.OnEnter ();

        _dungeonTab.UpdateAutoEnterUI(strCache_dungeon_auto_enter_checked);
	}

    public override bool OnEvent( DungeonTabEvent dungeonTabEvent )
	{
		// Turning auto-enter off is checked first through the base, before MadeParty.
		if( base.OnEvent( dungeonTabEvent ) )
		{
			return true;
		}

		// Once a party is made, the state moves on to waiting for tickets.
		if( dungeonTabEvent == DungeonTabEvent.MadeParty )
		{
			_dungeonTab.ChangeState(State.WaitForTicketCharge);
			return true;
		}

		return false;
	}
}
