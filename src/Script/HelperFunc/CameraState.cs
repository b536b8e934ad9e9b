/*
 * Base camera state with empty OnEnter, OnUpdate and OnExit hooks; SetTargetCamera must bind
 * _agent before the hooks run, since subclasses use it.
 */
using UnityEngine;

public class CameraState
{
	protected CameraController _agent;
    public enum Type
    {
        BATTLE = 0,
        STEP_CHANGE,
        STAGE_CHANGE,
        REBIRTH
    }

    public void SetTargetCamera(CameraController agent)
    {
        _agent = agent;
    }

    public virtual void OnEnter()
    {
    }

    public virtual void OnUpdate(float dt)
    {
    }

    public virtual void OnExit()
    {
    }
}
