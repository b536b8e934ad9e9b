using UnityEngine;

/// <summary>Blow: the target is thrown up (along Angle, away from the caster, when it is not zero) and does nothing for DurationTime or until it lands.</summary>
public class HitResultBlow : HitResultCrowdControl
{
	public HitResultBlow(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override STATUS_EFFECTS ControlStatus
	{
		get { return STATUS_EFFECTS.BLOW; }
	}

	protected override bool IsImmune(CharacterBase target)
	{
		return base.IsImmune(target) || !IsPushable(target);
	}

	protected override void OnControlled(CharacterBase caster, CharacterBase target, double multiplier)
	{
		ApplyForce(caster, target, new Vector2(0f, 1f), multiplier);
	}

	protected override bool IsHoldingLonger(CharacterBase target)
	{
		return IsAirborne(target);
	}
}
