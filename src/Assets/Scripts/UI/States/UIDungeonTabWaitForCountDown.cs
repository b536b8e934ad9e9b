/*
 * Counts down ten seconds and then enters the dungeon automatically, and each screen touch resets
 * the count.
 */
using UnityEngine;
using System.Collections;

public class UIDungeonTabWaitForCountDown : UIDungeonTabState
{
    private string strCache_dungeon_duration_time;

    private const float AutoEnterWaitingTime = 10f;
    private float _currentTime;

    public UIDungeonTabWaitForCountDown()
    {
        strCache_dungeon_duration_time = "dungeon_duration_time".ToLocalized("[s remains]");
    }

	private float CurrentTime
	{
		get{ return _currentTime; }
		// Negative values become 0, and each assignment refreshes the label, for example "7" plus
		// the localized remaining-time suffix.
		set{ 
            _currentTime = ( value <= 0f) ? 0f : value ;
            _dungeonTab.UpdateAutoEnterUI(_currentTime.Clamp(0f, float.MaxValue) + strCache_dungeon_duration_time);
        }
	}

	public override void OnEnter() 
	{
		base.OnEnter ();

		CurrentTime = AutoEnterWaitingTime;

        if( _coroutine == null )
		{
            _coroutine = _dungeonTab.StartCoroutine(WaitForEnterCount());
		}
	}

    public override bool OnEvent( DungeonTabEvent dungeonTabEvent )
	{
		if( base.OnEvent( dungeonTabEvent ) )
		{
			return true;
		}

        if( dungeonTabEvent == DungeonTabEvent.TouchScreen )
		{
			// A touch resets the countdown to the full ten seconds.
			CurrentTime = AutoEnterWaitingTime;
		}

		return false;
	}

    public void Pause()
    {
        if( _coroutine != null )
        {
            _dungeonTab.StopCoroutine( _coroutine );
            _coroutine = null;
        }
    }

    public void Resume()
    {
        _coroutine = _dungeonTab.StartCoroutine(WaitForEnterCount());
    }

    IEnumerator WaitForEnterCount()
	{
		// A real-time wait, so the countdown ignores Time.timeScale.
		yield return new WaitForSecondsRealtime( 1f );
		CurrentTime -= 1f;

		if( CurrentTime <= 0f )
		{
            // At zero the dungeon is entered with false, and the chain of ticks stops here.
            _dungeonTab.EnterDungeon(false);
        }
        else
        {
            // Each tick starts the next one and stores it, so OnExit and Pause stop whichever tick
            // is pending.
            _coroutine = _dungeonTab.StartCoroutine(WaitForEnterCount());
        }
    }
}
