/*
 * Moves the camera along +x to a target with a trapezoid speed profile: accelerate to a fixed
 * speed, hold it, then decelerate at the same rate. SetTargetPos must be called before OnEnter,
 * which derives all timings from the remaining distance. Any pending fade is played back in while
 * the camera moves. On arrival the camera snaps to the target and BattleManager receives
 * CAMERA_ARRIVED.
 */
using UnityEngine;

public class CameraStateStepChange : CameraState
{
    private enum movePhase : int
    {
        ACCELERATION = 0,
        MOVE,
        DECELRATION,
        STOP
    }
    private movePhase _phase;
    private float _timer;
    private float _acceleration;
    private float MoveSpeed;
    private float _currentMoveSpeed;
    private float _accelerationTime;
    private float _moveTargetXPosition;

    private float _runningTime;

    private Vector3 _targetPos;

    public CameraStateStepChange() : base()
    {
    }

    public void SetTargetPos(Vector3 target)
    {
        _targetPos = target;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Acceleration grows with the square of the speed ratio; a ratio of 2 gives 10 * 4 = 40.
        _acceleration = 10*Mathf.Pow(ConstantValue.StepMoveSpeed / ConstantValue.BaseStepMoveSpeed, 2);
        MoveSpeed = ConstantValue.StepMoveSpeed;

        _accelerationTime = MoveSpeed / _acceleration;
        _moveTargetXPosition = _targetPos.x - _agent.GetCameraPos().x;
        // Speeding up and slowing down together cover v²/a, and the rest is travelled at full
        // speed: v 10, a 40, distance 12.5 gives an acceleration time of 0.25 and running time
        // (12.5 - 2.5) / 10 = 1. A distance below v²/a makes this negative, so the move phase ends
        // on its first frame.
        _runningTime = (_moveTargetXPosition - (Mathf.Pow(MoveSpeed, 2) / _acceleration)) / MoveSpeed;

        _phase = movePhase.ACCELERATION;
        _currentMoveSpeed = 0;
        _agent.CameraArrived = false;
    }

    public override void OnUpdate(float dt)
    {
        base.OnUpdate(dt);
        if (_agent.FadeControl._faded)
        {
            if (_agent.FadeControl.State == FadeControll.FadeState.BLACK)
            {
                _agent.FadeIn(dt);
            }
            else
            {
                _agent.FadeControl.WhiteIn(dt);
            }
        }
        if (_phase == movePhase.ACCELERATION)
        {
            Accelerate(dt);
            // Movement is only ever to the right, so the target is expected at a larger x than the
            // camera.
            _agent.moveTo(Vector3.right, _currentMoveSpeed, dt);
            _timer += dt;
            if (_timer > _accelerationTime)
            {
                _currentMoveSpeed = MoveSpeed;
                _timer = 0f;
                _phase = movePhase.MOVE;
            }
        }
        else if (_phase == movePhase.MOVE)
        {
            _agent.moveTo(Vector3.right, _currentMoveSpeed, dt);
            _timer += dt;
            if (_timer > _runningTime)
            {
                _timer = 0f;
                _phase = movePhase.DECELRATION;
                // Clears the flag that CameraStateStageChange sets on entry.
                if (Singleton.MonoBehaviour<BattleManager>.Instance.IsBattleEnd == true)
                {
                    Singleton.MonoBehaviour<BattleManager>.Instance.IsBattleEnd = false;
                }
            }
        }
        else if (_phase == movePhase.DECELRATION)
        {
            Decelerate(dt);
            _agent.moveTo(Vector3.right, _currentMoveSpeed, dt);
            _timer += dt;
            // Ends on time or once the target x is reached, whichever comes first, then snaps
            // exactly to the target to remove any overshoot or shortfall.
            if ((_timer > _accelerationTime) || (_agent.GetCameraPos().x >= _targetPos.x))
            {
                _timer = 0f;
                _agent.MoveToPosition(_targetPos);
                _phase = movePhase.STOP;
                _agent.CameraArrived = true;
                var combatEvent = new CharacterEvent(null, CharacterEvent.EventMessage.CAMERA_ARRIVED, 0f);
                Singleton.MonoBehaviour<BattleManager>.Instance.ReceiveEvent(combatEvent);
            }
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private void Accelerate(float dt)
    {
        _currentMoveSpeed += _acceleration * dt;
        if (_currentMoveSpeed >= MoveSpeed)
        {
            _currentMoveSpeed = MoveSpeed;
        }
    }

    private void Decelerate(float dt)
    {
        _currentMoveSpeed -= _acceleration * dt;

        if(_currentMoveSpeed <= 0f)
        {
            _currentMoveSpeed = 0f;
        }
    }
}
