using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One link of a condition chain of a skill, projectile or hit result: the characters it looks at (conTarget, which BattleManager turns
/// into candidates) and what each must meet (the subclass, by SKILL.CONDITION_TYPE, with its detail).
/// GetSatifyingTargets picks the candidates that meet it; CheckSatisfacation says whether enough of them do (conTarget's ALL/ANY/NEITHER/NOBODY).
/// </summary>
public abstract class CastConditionBase
{
	public SKILL.CONDITION_TARGET conTarget;

	protected double _detail;

	protected CastConditionBase(SKILL.CONDITION_TARGET target, double detail)
	{
		conTarget = target;
		_detail = detail;
	}

	/// <summary>The condition of the type with the detail read from the table (a number; defaultDetail when empty): never null, NONE when the type has no test.</summary>
	public static CastConditionBase ConditionMaker(SKILL.CONDITION_TARGET target, SKILL.CONDITION_TYPE type, string detail)
	{
		switch (type)
		{
			case SKILL.CONDITION_TYPE.RANGE:
				return new CastConditionRange(target, ParseDetail(detail, 0d));
			case SKILL.CONDITION_TYPE.NEAREST:
				return new CastConditionNearest(target, ParseDetail(detail, 1d));
			default:
				return new CastConditionNone(target);
		}
	}

	private static double ParseDetail(string detail, double defaultDetail)
	{
		double value;
		if (string.IsNullOrEmpty(detail) || !double.TryParse(detail.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return defaultDetail;
		}
		return value;
	}

	public CastConditionBase Clone()
	{
		return MemberwiseClone() as CastConditionBase;
	}

	/// <summary>A talent's new detail (cast_condition_detail).</summary>
	public void ModifyDetail(double detail)
	{
		_detail = detail;
	}

	/// <summary>Whether the target meets the condition, among the candidates (the target alone when there are none).</summary>
	public bool Check(iConditionCheckable caster, CharacterBase target, List<CharacterBase> candidates = null)
	{
		if (target == null)
		{
			return false;
		}

		if (candidates == null)
		{
			candidates = new List<CharacterBase> { target };
		}
		return GetSatifyingTargets(caster, candidates).Contains(target);
	}

	/// <summary>The candidates that meet the condition (none when there are no candidates).</summary>
	public List<CharacterBase> GetSatifyingTargets(iConditionCheckable caster, List<CharacterBase> candidates)
	{
		return PickSatisfying(caster, GetPresent(candidates));
	}

	/// <summary>Whether as many candidates meet the condition as conTarget asks: ALL every one (and there is one), NEITHER not every one, NOBODY none, the others (ANY, SELF, TARGETED) at least one. NONE asks nothing.</summary>
	public bool CheckSatisfacation(iConditionCheckable caster, List<CharacterBase> candidates)
	{
		List<CharacterBase> present = GetPresent(candidates);
		int candidateCount = present.Count;
		int satisfiedCount = PickSatisfying(caster, present).Count;

		switch (conTarget)
		{
			case SKILL.CONDITION_TARGET.NONE:
				return true;

			case SKILL.CONDITION_TARGET.ALL:
			case SKILL.CONDITION_TARGET.ALL_NOT_ME:
			case SKILL.CONDITION_TARGET.ENEMIES_ALL:
			case SKILL.CONDITION_TARGET.FRIENDS_ALL:
			case SKILL.CONDITION_TARGET.FRIENDS_ALL_NOT_ME:
				return candidateCount > 0 && satisfiedCount == candidateCount;

			case SKILL.CONDITION_TARGET.NEITHER:
			case SKILL.CONDITION_TARGET.NEITHER_NOT_ME:
			case SKILL.CONDITION_TARGET.ENEMIES_NEITHER:
			case SKILL.CONDITION_TARGET.FRIENDS_NEITHER:
			case SKILL.CONDITION_TARGET.FRIENDS_NEITHER_NOT_ME:
				return satisfiedCount < candidateCount;

			case SKILL.CONDITION_TARGET.NOBODY:
			case SKILL.CONDITION_TARGET.NOBODY_NOT_ME:
			case SKILL.CONDITION_TARGET.ENEMIES_NOBODY:
			case SKILL.CONDITION_TARGET.FRIENDS_NOBODY:
			case SKILL.CONDITION_TARGET.FRIENDS_NOBODY_NOT_ME:
				return satisfiedCount == 0;

			default:
				return satisfiedCount > 0;
		}
	}

	/// <summary>The candidates that are not null (none when there are no candidates), in their order.</summary>
	private static List<CharacterBase> GetPresent(List<CharacterBase> candidates)
	{
		return candidates == null ? new List<CharacterBase>() : candidates.FindAll(candidate => candidate != null);
	}

	/// <summary>The ones of the (non-null) candidates that meet the condition, in their order.</summary>
	protected abstract List<CharacterBase> PickSatisfying(iConditionCheckable caster, List<CharacterBase> candidates);

	/// <summary>The gap between the caster and the target along the ground, edge to edge.</summary>
	protected static float GetDistance(iConditionCheckable caster, CharacterBase target)
	{
		return Mathf.Abs(caster.GetPosition().x - target.GetPosition().x) - caster.GetHalvedSize() - target.GetHalvedSize();
	}
}
