/// <summary>Stun: the target does nothing for DurationTime.</summary>
public class HitResultStun : HitResultCrowdControl
{
	public HitResultStun(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override STATUS_EFFECTS ControlStatus
	{
		get { return STATUS_EFFECTS.STUN; }
	}
}
