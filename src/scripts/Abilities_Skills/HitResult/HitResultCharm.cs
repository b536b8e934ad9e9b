using UnityEngine;

/// <summary>Charm: for DurationTime the target does nothing but walk (at its move speed) up to the caster while the caster lives; CHARACTER_CHARM_FINISHED tells the battle when it ends.</summary>
public class HitResultCharm : HitResultCrowdControl
{
	public HitResultCharm(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override STATUS_EFFECTS ControlStatus
	{
		get { return STATUS_EFFECTS.CHARM; }
	}

	protected override void OnHolding(CharacterBase caster, CharacterBase target)
	{
		if (caster == null || caster.GetCharacterIsDead())
		{
			return;
		}

		float dx = caster.GetPosition().x - target.GetPosition().x;
		if (Mathf.Abs(dx) <= caster.GetHalvedSize() + target.GetHalvedSize())
		{
			target.SetAnimation(CharacterBase.ANIMATION_IDLE, true);
			return;
		}

		float speed = (float)target.abilityController[AbilityEnums.ABILITY.MOVSPD];
		if (speed < 0.1f) speed = 0.1f;
		target.Moveto(Mathf.Sign(dx), speed);
	}

	protected override void OnReleased(CharacterBase caster, CharacterBase target)
	{
		Singleton.MonoBehaviour<BattleManager>.Instance.ReceiveEvent(new CharacterEvent(target, CharacterEvent.EventMessage.CHARACTER_CHARM_FINISHED, 0));
	}
}
