using UnityEngine;

/// <summary>Push: the target is pushed away from the caster (straight back when Angle is zero); it keeps its control.</summary>
public class HitResultPush : HitResultCrowdControl
{
	public HitResultPush(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override STATUS_EFFECTS ControlStatus
	{
		get { return STATUS_EFFECTS.PUSH; }
	}

	protected override bool IsImmune(CharacterBase target)
	{
		return base.IsImmune(target) || !IsPushable(target);
	}

	protected override void OnControlled(CharacterBase caster, CharacterBase target, double multiplier)
	{
		ApplyForce(caster, target, new Vector2(1f, 0f), multiplier);
	}
}
