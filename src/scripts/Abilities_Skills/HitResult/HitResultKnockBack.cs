using UnityEngine;

/// <summary>Knock-back: the target is thrown away from the caster (straight back when Angle is zero) and does nothing for DurationTime or until it lands.</summary>
public class HitResultKnockBack : HitResultCrowdControl
{
	public HitResultKnockBack(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override STATUS_EFFECTS ControlStatus
	{
		get { return STATUS_EFFECTS.KNOCKBACK; }
	}

	protected override bool IsImmune(CharacterBase target)
	{
		return base.IsImmune(target) || !IsPushable(target);
	}

	protected override void OnControlled(CharacterBase caster, CharacterBase target, double multiplier)
	{
		ApplyForce(caster, target, new Vector2(1f, 0f), multiplier);
	}

	protected override bool IsHoldingLonger(CharacterBase target)
	{
		return IsAirborne(target);
	}
}
