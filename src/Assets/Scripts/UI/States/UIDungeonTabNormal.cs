/*
 * Idle state with auto-enter off; it shows the unchecked label.
 */
using UnityEngine;

public class UIDungeonTabNormal : UIDungeonTabState 
{
	public override void OnEnter()
	{
		base.OnEnter ();

        _dungeonTab.UpdateAutoEnterUI("dungeon_auto_enter_unchecked".ToLocalized("[AutoEnter off]"));
	}

    public override bool OnEvent( DungeonTabEvent dungeonTabEvent )
	{
		// Turning auto-enter on leads to waiting for a party when the dungeon party list is empty,
		// and to waiting for tickets otherwise. This state does not pass events to the base.
		if( dungeonTabEvent == DungeonTabEvent.AutoEnterToggleOn )
		{
			if( Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList.Count < 1 ) {
				_dungeonTab.ChangeState(State.WaitForMakeParty);
			} else {
				_dungeonTab.ChangeState(State.WaitForTicketCharge);
			}

			return true;
		}

		return false;
	}
}
