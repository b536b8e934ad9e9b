/*
 * Plays the rebirth transition. OnEnter sets a 0.5-second fade, and OnUpdate runs WhiteOut until
 * it reports completion, then waits one second. After that it sends a BATTLE_START event to
 * BattleManager on every update until the controller switches to another state.
 */
using UnityEngine;

public class CameraStateRebirth : CameraState
{
    bool isDelayed;
    float delayedTime;

    public override void OnEnter()
    {
        base.OnEnter();
		_agent.FadeControl.SetFadeTime(0.5f);
        isDelayed = false;
        delayedTime = 1.0f;
    }

    public override void OnUpdate(float dt)
    {
        base.OnUpdate(dt);
        if (!isDelayed)
        {
            bool complete = _agent.FadeControl.WhiteOut(dt);
            if (complete)
            {
                isDelayed = true;                
            }
        }
        else
        {
            if (delayedTime > 0)
            {
                delayedTime -= dt;
            }
            else
            {
                CharacterEvent ev = new CharacterEvent(null, CharacterEvent.EventMessage.BATTLE_START, 0);
                Singleton.MonoBehaviour<BattleManager>.Instance.ReceiveEvent(ev);                
            }
        }

    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
