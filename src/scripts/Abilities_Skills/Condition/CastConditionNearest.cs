using System.Collections.Generic;
using System.Linq;

/// <summary>SKILL.CONDITION_TYPE.NEAREST: the detail's count of candidates nearest to the caster (edge to edge along the ground), nearest first.</summary>
public class CastConditionNearest : CastConditionBase
{
	public CastConditionNearest(SKILL.CONDITION_TARGET target, double count)
		: base(target, count)
	{
	}

	protected override List<CharacterBase> PickSatisfying(iConditionCheckable caster, List<CharacterBase> candidates)
	{
		int count = MathExt.ToIntSafe(_detail);
		return candidates.OrderBy(elem => GetDistance(caster, elem)).Take(count).ToList();
	}
}
