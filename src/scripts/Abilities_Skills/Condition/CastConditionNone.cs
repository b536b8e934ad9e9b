using System.Collections.Generic;

/// <summary>The condition that tests nothing: every candidate meets it (SKILL.CONDITION_TYPE.NONE, and any type the tables leave empty).</summary>
public class CastConditionNone : CastConditionBase
{
	public CastConditionNone(SKILL.CONDITION_TARGET target)
		: base(target, 0d)
	{
	}

	protected override List<CharacterBase> PickSatisfying(iConditionCheckable caster, List<CharacterBase> candidates)
	{
		return candidates;
	}
}
