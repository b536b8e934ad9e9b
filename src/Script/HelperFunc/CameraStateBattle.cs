/*
 * Keeps the camera on the front player character. After a one-second wait from OnEnter, it eases
 * each frame toward that character's x at y 0 and z -10, and stays still when no character is
 * found.
 */
using UnityEngine;

public class CameraStateBattle : CameraState
{
	Vector3 _targetPos;
	bool _isReady;
	float _smoothTime;
	float timer;

    public override void OnEnter()
    {
        base.OnEnter();
		_smoothTime = 3.0f;
		timer = 1.0f;
		_isReady = true;
    }

    public override void OnUpdate(float dt)
    {
        base.OnUpdate(dt);
		if(_isReady)
		{
			timer -= dt;
			if(timer < 0)
			{
				_isReady = false;
			}
		}
		else
		{
			CharacterBase frontPlayerCharacter = Singleton.MonoBehaviour<BattleManager>.Instance.FindFrontPlayerCharacter();
	        if(frontPlayerCharacter != null)
			{
				_targetPos = frontPlayerCharacter.GetPosition();
				_agent.smoothMove(new Vector3(_targetPos.x,0,-10),_smoothTime,dt);
			}
		}
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
