/*
 * Drives the battle camera through a small state machine and exposes the movement and fade helpers
 * that the states call. Initialize must run first: it sets up fading, places the camera at (0, 0,
 * -10) and enters the battle state, so _currentState is set before OnStepChange or OnStageChange
 * read it. Each switch calls OnExit on the old state, binds the new one to this controller and
 * calls its OnEnter. OnUpdate forwards each frame to the current state.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	CameraState _currentState;
    public bool CameraArrived { get; set; }

	public FadeControll FadeControl;

	public bool FadeIn(float dt)
	{
		return FadeControl.FadeIn(dt);
	}
	public bool FadeOut(float dt)
	{
		return FadeControl.FadeOut(dt);
	}

    public CameraState GetCurrentState()
    {
        return _currentState;
    }


    /* Public Functions*/
    public void Initialize()
    {
		FadeControl.Initialize();
        
        ResetCamreaPos();
        SetState(CameraState.Type.BATTLE);
    }
    public void ResetCamreaPos()
    {
        transform.position = new Vector3(0.0f, 0.0f, -10.0f);       
    }

    public void OnUpdate(float dt)
    {
        if (_currentState != null)
        {
            _currentState.OnUpdate(dt);
        }
    }

    /// <summary>
    /// Only BATTLE and REBIRTH are built here; step and stage changes arrive through OnStepChange
    /// and OnStageChange.
    /// </summary>
    public void SetState(CameraState.Type state)
    {
        switch (state)
        {
            case CameraState.Type.BATTLE:
                {
                    if (_currentState != null)
                    {
                        _currentState.OnExit();
                    }
                    CameraState cameraBattle = new CameraStateBattle();
                    cameraBattle.SetTargetCamera(this);
                    _currentState = cameraBattle;
                    _currentState.OnEnter();
                }
                break;
            case CameraState.Type.REBIRTH:
                {
                    if (_currentState != null)
                    {
                        _currentState.OnExit();
                    }
                    CameraState cameraRebirth = new CameraStateRebirth();
                    cameraRebirth.SetTargetCamera(this);
                    _currentState = cameraRebirth;
                    _currentState.OnEnter();
                }
                break;
        }
    }

    public void OnStepChange(Vector3 moveTarget)
    {
        // Read before the switch, because once the step state replaces it, the rebirth state can
        // no longer be detected for analytics.
        bool isRebirthing = (_currentState is CameraStateRebirth);
        _currentState.OnExit();
        CameraStateStepChange cameraStep = new CameraStateStepChange();
        cameraStep.SetTargetCamera(this);
        cameraStep.SetTargetPos(moveTarget);
        cameraStep.OnEnter();
        _currentState = cameraStep;
        if (isRebirthing)
        {
            Singleton.MonoBehaviour<Analytics>.Instance.AnalyticsByRebirth();
        }
    }

    public void OnStageChange()
    {
        // A stage change is ignored while the rebirth state is active.
        if (!(_currentState is CameraStateRebirth))
        {
            _currentState.OnExit();
            CameraStateStageChange cameraStageChange = new CameraStateStageChange();
            cameraStageChange.SetTargetCamera(this);
            cameraStageChange.OnEnter();
            _currentState = cameraStageChange;
        }
    }
    public void moveTo(Vector3 direction,float speed, float dt)
    {
        transform.position = direction * speed * dt + transform.position;
    }

    public void smoothMove(Vector3 targetPos, float smoothTime, float dt)
    {
        // Moves a fraction smoothTime * dt of the remaining distance on each call. With 3 and dt
        // 0.02 that is 6% per call, and Lerp clamps the fraction at 1.
        transform.position = Vector3.Lerp(transform.position, targetPos, smoothTime * dt);
    }

    public void MoveToPosition(Vector3 targetPos)
    {
        transform.position = targetPos;
    }

    public Vector3 GetCameraPos()
    {
        return transform.position;
    }
}
