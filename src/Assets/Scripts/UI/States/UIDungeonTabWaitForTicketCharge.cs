/*
 * Waits until the player has a dungeon ticket and then starts the countdown.
 */
using UnityEngine;
using System.Collections;

public class UIDungeonTabWaitForTicketCharge : UIDungeonTabState 
{
    string strCache_dungeon_wait_ticket_recovery;

    public UIDungeonTabWaitForTicketCharge()
    {
        strCache_dungeon_wait_ticket_recovery = "dungeon_wait_ticket_recovery".ToLocalized("[Ticket Charging]");
    }

    public override void OnEnter()
	{
		base.OnEnter ();

        _dungeonTab.UpdateAutoEnterUI(strCache_dungeon_wait_ticket_recovery);

        // Only one wait coroutine is started, and OnExit clears it for the next entry.
        if( _coroutine == null )
		{
            _coroutine = _dungeonTab.StartCoroutine(WaitForTicketCharge());
		}
	}

	IEnumerator WaitForTicketCharge()
	{
		// WaitWhile checks every frame and keeps waiting while DungeonTicketInfo.Key is zero or
		// less.
		yield return new WaitWhile( () => { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonTicketInfo.Key <= 0; } );
		_dungeonTab.ChangeState(State.WaitForCountDown);
	}
}
