using System;

/// <summary>
/// One of the player's own skills in battle (the party tab's buttons). Activated, it lasts its activation time, then cools down
/// until its cool time (counted from the activation) has passed. The activation time is kept in PlayerData (PlayerSkillLastActivatedTime,
/// sent to the server as skill_cooltimes), so activation and cool time run on across restarts. A skill stays sealed until the player's
/// accrued stage reaches the one that opens it. While active, SWIFT and FURY keep their buffs on the living party.
/// A forced activation (the intro's thunder) lasts until the battle changes.
/// </summary>
public class PlayerSkill
{
	/// <summary>
	/// The values double as indexes: PlayerSkillController and PlayerData's activation times both
	/// index by (int)TYPE, so new types go at the end.
	/// </summary>
	public enum TYPE
	{
		THUNDERBOLT,
		SWIFT,
		FURY,
		INTROTHUNDER,
	}

	public enum State
	{
		ACTIVATED,
		ACTIVATE_ETERNAL,
		ON_COOL,
		ON_READY,
		SEALED,
	}

	// seconds: THUNDERBOLT (taps gather the coins) is short, the party buffs last longer; each comes back a few times an hour
	private const float ThunderboltActivateTime = 30f;
	private const float ThunderboltCoolTime = 600f;
	private const float SwiftActivateTime = 60f;
	private const float SwiftCoolTime = 900f;
	private const float FuryActivateTime = 60f;
	private const float FuryCoolTime = 1200f;

	private readonly TYPE _type;
	private readonly float _activateTime;
	private readonly float _coolTime;
	private readonly int _requiredStage;

	// the hit results put on the party while the skill is active
	private readonly string[] _buffIds;

	// whether the activation time is kept in PlayerData (at the index of the type)
	private readonly bool _isRecorded;

	private bool _isEternal;
	private bool _isDeactivated;
	private bool _wasActive;

	public PlayerSkill(TYPE type)
	{
		_type = type;
		switch (type)
		{
			case TYPE.THUNDERBOLT:
				_activateTime = ThunderboltActivateTime;
				_coolTime = ThunderboltCoolTime;
				_requiredStage = ConstantValue.NormalBattleRequiredStageCountPlayerSkillFirstOpen;
				_buffIds = new string[] { };
				_isRecorded = true;
				break;
			case TYPE.SWIFT:
				_activateTime = SwiftActivateTime;
				_coolTime = SwiftCoolTime;
				_requiredStage = ConstantValue.NormalBattleRequiredStageCountPlayerSkillSecondOpen;
				_buffIds = new string[] { ConstantValue.PlayerskillSecondBuffId.ToString(), ConstantValue.PlayerskillSecondBuffId_2.ToString() };
				_isRecorded = true;
				break;
			case TYPE.FURY:
				_activateTime = FuryActivateTime;
				_coolTime = FuryCoolTime;
				_requiredStage = ConstantValue.NormalBattleRequiredStageCountPlayerSkillThirdOpen;
				_buffIds = new string[] { ConstantValue.PlayerskillThirdBuffId.ToString(), ConstantValue.PlayerskillThirdBuffId_2.ToString() };
				_isRecorded = true;
				break;
			default:
				_activateTime = 0f;
				_coolTime = 0f;
				_requiredStage = 0;
				_buffIds = new string[] { };
				_isRecorded = false;
				break;
		}
	}

	private PlayerData PlayerData
	{
		get { return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData; }
	}

	public State PlayerSkillState
	{
		get
		{
			if (_isEternal)
			{
				return State.ACTIVATE_ETERNAL;
			}
			// Sealed is checked before the stored time, so a skill below its stage never shows as
			// active or cooling, even with a time kept in PlayerData.
			if (PlayerData.AccrueStage < _requiredStage)
			{
				return State.SEALED;
			}

			double elapsed;
			if (TryGetElapsedSeconds(out elapsed))
			{
				// _isDeactivated ends the activation early without touching the stored time, so
				// the skill drops to ON_COOL. For example, THUNDERBOLT ended at 10 s stays on cool
				// until 600 s.
				if (elapsed < _activateTime && !_isDeactivated)
				{
					return State.ACTIVATED;
				}
				// The cool time counts from the activation, not from its end: SWIFT is active from
				// 0 to 60 s and on cool from 60 to 900 s.
				if (elapsed < _coolTime)
				{
					return State.ON_COOL;
				}
			}
			// Also reached when no time is kept, so an unrecorded type (INTROTHUNDER) is always
			// ready unless forced.
			return State.ON_READY;
		}
	}

	private bool IsActive
	{
		get
		{
			State state = PlayerSkillState;
			return state == State.ACTIVATED || state == State.ACTIVATE_ETERNAL;
		}
	}

	/// <summary>Activates the skill when it is ready; by force, whatever its state, until the battle changes.</summary>
	public void OnActivated(bool doByForce)
	{
		if (doByForce)
		{
			// A forced activation skips the ready check and PlayerData; only OnDeActivated clears
			// it.
			_isEternal = true;
		}
		else
		{
			// Unrecorded types can only be activated by force.
			if (!_isRecorded || PlayerSkillState != State.ON_READY)
			{
				return;
			}
			// When PlayerData does not take the start, nothing changes and no buffs are given.
			if (!PlayerData.SetPlayerSkillStart((int)_type))
			{
				return;
			}
		}

		_isDeactivated = false;
		// Set here, not left to OnUpdate, so that an OnDeActivated before the next update still
		// ends the activation.
		_wasActive = true;
		ReApllyingCharacterSkill();
	}

	/// <summary>Ends the activation now (the battle changes); the cool time runs on.</summary>
	public void OnDeActivated()
	{
		_isEternal = false;
		_isDeactivated = true;
		// Whichever of OnDeActivated and OnUpdate sees the end first clears _wasActive, so
		// OnActivationEnded runs once per activation.
		if (_wasActive)
		{
			_wasActive = false;
			OnActivationEnded();
		}
	}

	public void OnUpdate(float dt)
	{
		bool isActive = IsActive;
		if (_wasActive && !isActive)
		{
			OnActivationEnded();
		}
		_wasActive = isActive;
	}

	/// <summary>Puts the skill's buffs, for the rest of the activation, on the living party (new members, a new battle).</summary>
	public void ReApllyingCharacterSkill()
	{
		// THUNDERBOLT and INTROTHUNDER carry no buffs.
		if (_buffIds.Length == 0 || !IsActive)
		{
			return;
		}

		// The buffs last only what is left: reapplied 45 s into SWIFT, they last 15 s. For a
		// forced activation they last float.MaxValue.
		float remainedTime = GetRemainedActivateTime();
		for (int i = 0; i < _buffIds.Length; ++i)
		{
			Singleton.MonoBehaviour<BattleManager>.Instance.ApplyPlainBuffToPlayerParty(_buffIds[i], remainedTime);
		}
	}

	/// <summary>Seconds until the skill is ready again (0 when it is).</summary>
	public float GetRemaindCooltime()
	{
		double elapsed;
		if (!TryGetElapsedSeconds(out elapsed) || elapsed >= _coolTime)
		{
			return 0f;
		}
		return (float)(_coolTime - elapsed);
	}

	/// <summary>Seconds the activation lasts yet (0 when inactive; float.MaxValue when forced).</summary>
	public float GetRemainedActivateTime()
	{
		State state = PlayerSkillState;
		if (state == State.ACTIVATE_ETERNAL)
		{
			return float.MaxValue;
		}

		double elapsed;
		if (state != State.ACTIVATED || !TryGetElapsedSeconds(out elapsed))
		{
			return 0f;
		}
		// For example, FURY 20 s after activation gives 40.
		return (float)(_activateTime - elapsed);
	}

	private void OnActivationEnded()
	{
		// the stage rewards held back while the player tapped are shown now
		if (_type == TYPE.THUNDERBOLT)
		{
			BattleStateNormal normalBattle = Singleton.MonoBehaviour<BattleManager>.Instance.GetCurrentBattle() as BattleStateNormal;
			if (normalBattle != null)
			{
				normalBattle.PushAllStageReward();
			}
		}
	}

	/// <summary>Seconds since the last activation kept in PlayerData; false when there is none ("none" or empty).</summary>
	private bool TryGetElapsedSeconds(out double elapsed)
	{
		elapsed = 0d;
		if (!_isRecorded)
		{
			return false;
		}

		string[] activatedTimes = PlayerData.PlayerSkillLastActivatedTime;
		int index = (int)_type;
		DateTime parsed;
		// The string is checked to parse before GetActivatedTimeAtDateTime converts it at the same
		// index.
		if (activatedTimes == null
			|| index >= activatedTimes.Length
			|| string.IsNullOrEmpty(activatedTimes[index])
			|| !DateTime.TryParse(activatedTimes[index], out parsed))
		{
			return false;
		}

		elapsed = (ServerTime.Now - PlayerData.GetActivatedTimeAtDateTime(index)).TotalSeconds;
		return true;
	}
}
