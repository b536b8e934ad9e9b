using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crowd control: the target is marked with the control's status (SpecialStatusController.MarkStatus) for DurationTime, with the
/// DurationFxId effect on it; a target immune to the status (MarkImmune) is spared. The controls that take the control away
/// (stun, charm, knock-back, blow) cancel the target's skill and keep it UNCONTROLLABLE meanwhile, then give it back (IDLE) once no
/// such control is left on it. The same control hitting again only lengthens the time. Forces throw the target (CharacterBase.SetForce)
/// away from the caster along Angle (its default direction when zero) at Force times the multiplier; a target casting an active skill
/// is not moved by them.
/// </summary>
public abstract class HitResultCrowdControl : HitResultBase
{
	private const STATUS_EFFECTS ControlTakingStatus = STATUS_EFFECTS.STUN | STATUS_EFFECTS.CHARM | STATUS_EFFECTS.KNOCKBACK | STATUS_EFFECTS.BLOW;

	// when each control ends on each target it holds (a control's sequence runs while its target is in here)
	private static readonly Dictionary<STATUS_EFFECTS, Dictionary<CharacterBase, float>> _releaseTimes = new Dictionary<STATUS_EFFECTS, Dictionary<CharacterBase, float>>();

	protected HitResultCrowdControl(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected abstract STATUS_EFFECTS ControlStatus { get; }

	private bool TakesControl
	{
		get { return (ControlStatus & ControlTakingStatus) != 0; }
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		if (IsImmune(target))
		{
			return false;
		}

		if (TakesControl)
		{
			target.skillController.TryCancleCurrentSkill(target, SKILL.ACTION_TYPE.EVERY, false);
			target.SetState(CharacterState.STATE_TYPE.UNCONTROLLABLE, _data.DurationTime);
		}
		OnControlled(caster, target, multiplier);
		Hold(caster, target);

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}

	protected virtual bool IsImmune(CharacterBase target)
	{
		return target.statusController.CheckImmuneType(ControlStatus);
	}

	/// <summary>What the control does to the target when it hits.</summary>
	protected virtual void OnControlled(CharacterBase caster, CharacterBase target, double multiplier)
	{
	}

	/// <summary>What the control does to the target each frame it holds it.</summary>
	protected virtual void OnHolding(CharacterBase caster, CharacterBase target)
	{
	}

	/// <summary>Whether the control holds the target after its time is up (until it lands).</summary>
	protected virtual bool IsHoldingLonger(CharacterBase target)
	{
		return false;
	}

	protected virtual void OnReleased(CharacterBase caster, CharacterBase target)
	{
	}

	/// <summary>Whether a force can move the target: not while it casts an active skill.</summary>
	protected bool IsPushable(CharacterBase target)
	{
		return !target.skillController.IsUsingActiveSkillSoImmuneFromPushEffect;
	}

	/// <summary>Throws the target away from the caster (backwards from where it faces, without a caster) along Angle, or defaultDirection when Angle is zero.</summary>
	protected void ApplyForce(CharacterBase caster, CharacterBase target, Vector2 defaultDirection, double multiplier)
	{
		float away = caster != null
			? Mathf.Sign(target.GetPosition().x - caster.GetPosition().x)
			: -Mathf.Sign(target.CurDirection);

		Vector2 direction = _data.Angle == Vector2.zero ? defaultDirection : _data.Angle.normalized;
		direction.x = Mathf.Abs(direction.x) * away;
		target.SetForce(direction * (float)(_data.Force * multiplier));
	}

	protected static bool IsAirborne(CharacterBase target)
	{
		return target.transform.position.y > target._spawnedPos.y + 0.001f;
	}

	private void Hold(CharacterBase caster, CharacterBase target)
	{
		Dictionary<CharacterBase, float> releases;
		if (!_releaseTimes.TryGetValue(ControlStatus, out releases))
		{
			releases = new Dictionary<CharacterBase, float>();
			_releaseTimes[ControlStatus] = releases;
		}

		float releaseTime = Time.time + _data.DurationTime;
		float currentReleaseTime;
		if (releases.TryGetValue(target, out currentReleaseTime))
		{
			if (releaseTime > currentReleaseTime)
			{
				releases[target] = releaseTime;
			}
			return;
		}

		// targets destroyed while held leave their entries behind
		List<CharacterBase> destroyed = new List<CharacterBase>();
		foreach (var held in releases.Keys)
		{
			if (held == null)
			{
				destroyed.Add(held);
			}
		}
		for (int i = 0; i < destroyed.Count; ++i)
		{
			releases.Remove(destroyed[i]);
		}

		if (!target.gameObject.activeInHierarchy)
		{
			return;
		}
		releases[target] = releaseTime;
		target.StartCoroutine(HoldSequence(caster, target, releases));
	}

	private IEnumerator HoldSequence(CharacterBase caster, CharacterBase target, Dictionary<CharacterBase, float> releases)
	{
		target.statusController.MarkStatus(ControlStatus);
		EffectController durationFx = EffectManager.CreateEffect(_data.DurationFxId, target);

		// at least a frame: a thrown target leaves the ground on the next one
		do
		{
			OnHolding(caster, target);
			yield return null;
		}
		while (!target.GetCharacterIsDead() && (Time.time < releases[target] || IsHoldingLonger(target)));

		releases.Remove(target);
		if (durationFx != null)
		{
			durationFx.Remove();
		}
		target.statusController.UnmarkStatus(ControlStatus);

		if (TakesControl
			&& !target.GetCharacterIsDead()
			&& target._currentState is ChacterStateUncontrollable
			&& !target.CheckStatusEffect(ControlTakingStatus))
		{
			target.SetState(CharacterState.STATE_TYPE.IDLE, float.MaxValue);
		}
		OnReleased(caster, target);
	}
}
