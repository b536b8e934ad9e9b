using System;

/// <summary>
/// The names the skill, projectile and hit result tables use for whom a skill picks (CONDITION_TARGET), what it tests of them
/// (CONDITION_TYPE) and how it is cast (ACTION_TYPE). The tables write them in any case ("enemies_all").
/// </summary>
public static class SKILL
{
	/// <summary>
	/// The characters a condition looks at (BattleManager.GetFreshTargetList) and how many of them must meet it (CastConditionBase.CheckSatisfacation):
	/// ALL every one (and there is one), ANY at least one, NEITHER not every one, NOBODY none.
	/// Without a side, both sides; _NOT_ME leaves the caster out; TARGETED looks at the targets of the condition before it in the chain.
	/// </summary>
	public enum CONDITION_TARGET
	{
		NONE,
		SELF,

		ALL,
		ANY,
		NEITHER,
		NOBODY,
		ALL_NOT_ME,
		ANY_NOT_ME,
		NEITHER_NOT_ME,
		NOBODY_NOT_ME,

		ENEMIES_ALL,
		ENEMIES_ANY,
		ENEMIES_NEITHER,
		ENEMIES_NOBODY,

		FRIENDS_ALL,
		FRIENDS_ANY,
		FRIENDS_NEITHER,
		FRIENDS_NOBODY,
		FRIENDS_ALL_NOT_ME,
		FRIENDS_ANY_NOT_ME,
		FRIENDS_NEITHER_NOT_ME,
		FRIENDS_NOBODY_NOT_ME,

		TARGETED,
	}

	/// <summary>
	/// What a condition tests of each character it looks at (its detail in brackets).
	/// NONE: nothing, every one meets it. RANGE: within the distance [units] of the caster, edge to edge along the ground.
	/// NEAREST: one of the [count, 1 when empty] nearest to the caster.
	/// </summary>
	public enum CONDITION_TYPE
	{
		NONE,
		RANGE,
		NEAREST,
	}

	[Flags]
	public enum ACTION_TYPE
	{
		PASSIVE = 1 << 0,
		ACTIVE = 1 << 1,
		BASIC = 1 << 2,
		ENCHANTED_BASIC = 1 << 3,
		EVERY = PASSIVE | ACTIVE | BASIC | ENCHANTED_BASIC,
	}
}
