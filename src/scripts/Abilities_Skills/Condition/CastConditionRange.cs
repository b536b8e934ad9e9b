using System.Collections.Generic;

/// <summary>SKILL.CONDITION_TYPE.RANGE: the candidates within the detail's distance of the caster, edge to edge along the ground.</summary>
public class CastConditionRange : CastConditionBase
{
	public CastConditionRange(SKILL.CONDITION_TARGET target, double range)
		: base(target, range)
	{
	}

	protected override List<CharacterBase> PickSatisfying(iConditionCheckable caster, List<CharacterBase> candidates)
	{
		return candidates.FindAll(elem => GetDistance(caster, elem) <= _detail);
	}
}
