/// <summary>Silence: for DurationTime the target casts no active skill (SkillController checks SILENCE); an active skill it is casting is cut off.</summary>
public class HitResultSilence : HitResultCrowdControl
{
	public HitResultSilence(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override STATUS_EFFECTS ControlStatus
	{
		get { return STATUS_EFFECTS.SILENCE; }
	}

	protected override void OnControlled(CharacterBase caster, CharacterBase target, double multiplier)
	{
		if (target.skillController.TryCancleCurrentSkill(target, SKILL.ACTION_TYPE.ACTIVE, false))
		{
			target.SetState(CharacterState.STATE_TYPE.IDLE, float.MaxValue);
		}
	}
}
