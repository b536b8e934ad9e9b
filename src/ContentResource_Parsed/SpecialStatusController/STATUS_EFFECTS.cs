using System;

/// <summary>
/// The states a hit result puts a character in (SpecialStatusController.MarkStatus) and those it can be made immune to
/// (MarkImmune; the hit result table's status column). P_DMG, M_DMG and HEAL are immunities to physical damage, magic damage and heals.
/// UNCONTROLLED is every crowd control at once: a character immune to it is not controlled by any.
/// </summary>
[Flags]
public enum STATUS_EFFECTS
{
	NONE = 0,
	STUN = 1 << 0,
	CHARM = 1 << 1,
	SILENCE = 1 << 2,
	KNOCKBACK = 1 << 3,
	BLOW = 1 << 4,
	PUSH = 1 << 5,
	P_DMG = 1 << 6,
	M_DMG = 1 << 7,
	HEAL = 1 << 8,
	UNCONTROLLED = STUN | CHARM | SILENCE | KNOCKBACK | BLOW | PUSH,
}
