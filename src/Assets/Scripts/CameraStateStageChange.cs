/// <summary>
/// Fades the screen out over 0.5 seconds with the battle marked ended, then sends BATTLE_START to
/// BattleManager on each update where the fade-out reports completion.
/// </summary>
public class CameraStateStageChange : CameraState
{
	public CameraStateStageChange () : base ()
	{

	}

	public override void OnEnter ()
	{
		_agent.FadeControl.SetFadeTime(0.5f);
		Singleton.MonoBehaviour<BattleManager>.Instance.IsBattleEnd = true;
	}
	
	public override void OnUpdate (float dt)
	{
		var isFadeOutEnd = _agent.FadeOut(dt);

		if (isFadeOutEnd)
		{
			var combatEvent = new CharacterEvent(null, CharacterEvent.EventMessage.BATTLE_START, 0f);
			Singleton.MonoBehaviour<BattleManager>.Instance.ReceiveEvent(combatEvent);
		}
	}

	public override void OnExit ()
	{
		base.OnExit();
	}
}
