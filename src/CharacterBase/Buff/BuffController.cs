/*
 * Tracks the buffs and barriers on one character, each in its own map keyed by
 * DuplicationPreventID, so each map holds at most one entry per key. AddBuff and AddBarrier return
 * early if the owner is inactive or immune. Otherwise they either extend the existing entry when
 * it reports better content, or replace it and start the new one's sequence. Every change sets a
 * dirty flag that LateUpdate turns into one NotifyBuffUpdated call per frame. The query methods
 * fold matching buffs into ability values, and ApplyBarrier runs damage through the barriers in
 * turn.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BuffController : MonoBehaviour
{
	/// <summary>
	/// Active buffs keyed by Data.DuplicationPreventID; a second buff with the same key never sits
	/// beside the first, it either extends it or replaces it.
	/// </summary>
	public Dictionary<string, BuffBase> _appliedBuffMap = new Dictionary<string, BuffBase>();
	/// <summary>
	/// Active barriers keyed the same way; ApplyBarrier consumes them in this dictionary's
	/// enumeration order.
	/// </summary>
	public Dictionary<string, BuffBarrier> _appliedBarrierList = new Dictionary<string, BuffBarrier>();

	public delegate void BuffEventHandler(BuffController controller);
	public event BuffEventHandler NotifyBuffUpdated;

	/// <summary>
	/// Set by every add, replace and remove, so several changes in one frame lead to a single
	/// notification in LateUpdate.
	/// </summary>
	bool _isOutdated = false;

	private BuffController()
	{
	}

	/// <summary>
	/// LateUpdate runs after every Update of the frame, so listeners see the frame's final buff set
	/// once.
	/// </summary>
	void LateUpdate()
	{
		if (_isOutdated)
		{
			// Cleared before raising, so a handler that changes buffs marks the flag again for the
			// next frame.
			_isOutdated = false;
			NotifyBuffUpdated(this);
		}
	}

	public void AddBuff(BuffBase newBuff, CharacterBase owner)
	{
		if (newBuff == null || owner == null || !owner.gameObject.activeInHierarchy) return;
		if (owner.statusController.CheckImmuneType(newBuff.Data.Status_data)) return;

		string duplicationKey = newBuff.Data.DuplicationPreventID;

		if (_appliedBuffMap.ContainsKey(duplicationKey))
		{
			// The kept buff's life becomes the longer of its remaining time and the new duration:
			// 3 remaining and a new 10 gives ExtendLife(10). No notification is queued because the
			// contents did not change.
			if (_appliedBuffMap[duplicationKey].HasBetterContentAlready(newBuff))
			{
				var extended = Mathf.Max(_appliedBuffMap[duplicationKey].currentDurationTime, newBuff.Data.DurationTime);
				_appliedBuffMap[duplicationKey].ExtendLife(extended);
			}
			else
			{
				// RemoveBuff stops the old coroutine and deletes the key; the new buff is then
				// stored under that same key before its sequence starts.
				RemoveBuff(_appliedBuffMap[duplicationKey]);
				_appliedBuffMap[duplicationKey] = newBuff;
				newBuff.StartBuffSequence(owner, this);
				_isOutdated = true;
			}
		}
		else
		{
			_appliedBuffMap.Add(duplicationKey, newBuff);
			newBuff.StartBuffSequence(owner, this);
			_isOutdated = true;
		}
	}

	public void RemoveBuff(BuffBase buff)
	{
		if (buff.BuffSequenceHandle != null)
		{
			StopCoroutine(buff.BuffSequenceHandle);
		}

		// Removal goes by the buff's key, not by reference, so it drops whatever entry currently
		// holds that key.
		_appliedBuffMap.Remove(buff.Data.DuplicationPreventID);
		_isOutdated = true;
	}

	public void DestroyAllBuffs(CharacterBase owner)
	{
		// Iterates a snapshot so enumeration stays valid even if DestroyBuff alters the map.
		foreach (var item in _appliedBuffMap.ToList())
		{
			var item_key = item.Value.Data.DuplicationPreventID;
			if (_appliedBuffMap[item_key].BuffSequenceHandle != null) StopCoroutine(_appliedBuffMap[item_key].BuffSequenceHandle);
			item.Value.DestroyBuff(owner, this);
		}
		_appliedBuffMap.Clear();

		foreach (var item in _appliedBarrierList.ToList())
		{
			var item_key = item.Value.Data.DuplicationPreventID;
			if (_appliedBarrierList[item_key].BuffSequenceHandle != null) StopCoroutine(_appliedBarrierList[item_key].BuffSequenceHandle);
			item.Value.DestroyBuff(owner, this);
		}
		_appliedBarrierList.Clear();

		// Raised at once instead of through the flag, so listeners hear about the wipe in the same
		// frame.
		NotifyBuffUpdated(this);
	}

	/// <summary>
	/// Starts at zero and adds GetSumValue from each buff whose runtime class matches the requested
	/// type; two BuffAbilitySum buffs giving 5 and 3 yield 8 for BUFF_SUM. Any other type returns
	/// zero.
	/// </summary>
	public AbilityStyleOneBased GetBuffSumStyle(HitDataBase.TYPE type)
	{
		var ability = new AbilityStyleOneBased(0);
		foreach (var item in _appliedBuffMap)
		{
			switch (type)
			{
				case HitDataBase.TYPE.BUFF_SUM:
					if (item.Value is BuffAbilitySum) ability += (item.Value as BuffAbilitySum).GetSumValue(type);
					break;
				case HitDataBase.TYPE.T_BUFF_SUM:
					if (item.Value is BuffAbilityTalentSum) ability += (item.Value as BuffAbilityTalentSum).GetSumValue(type);
					break;
				case HitDataBase.TYPE.DEBUFF_SUM:
					if (item.Value is DebuffAbilitySum) ability += (item.Value as DebuffAbilitySum).GetSumValue(type);
					break;
				case HitDataBase.TYPE.T_DEBUFF_SUM:
					if (item.Value is DebuffAbilityTalentSum) ability += (item.Value as DebuffAbilityTalentSum).GetSumValue(type);
					break;
			}
		}
		return ability;
	}

	/// <summary>
	/// Same pattern for product buffs: matching contributions are combined with +, and unlisted
	/// types return zero.
	/// </summary>
	public AbilityStyleZeroBased GetBuffProductStyle(HitDataBase.TYPE type)
	{
		var ability = new AbilityStyleZeroBased(0);
		foreach (var item in _appliedBuffMap)
		{
			switch (type)
			{
				case HitDataBase.TYPE.BUFF_PRODUCT:
					if (item.Value is BuffAbilityProduct) ability += (item.Value as BuffAbilityProduct).GetProductValue(type);
					break;
				case HitDataBase.TYPE.T_BUFF_PRODUCT:
					if (item.Value is BuffAbilityTalentProduct) ability += (item.Value as BuffAbilityTalentProduct).GetProductValue(type);
					break;
				case HitDataBase.TYPE.DEBUFF_PRODUCT:
					if (item.Value is DebuffAbilityProduct) ability += (item.Value as DebuffAbilityProduct).GetProductValue(type);
					break;
				case HitDataBase.TYPE.T_DEBUFF_PRODUCT:
					if (item.Value is DebuffAbilityTalentProduct) ability += (item.Value as DebuffAbilityTalentProduct).GetProductValue(type);
					break;
			}
		}
		return ability;
	}

	public string GetDebugText()
	{
		string text = "버프 타입\n";
		foreach (var item in _appliedBuffMap)
		{
			text += item.Value.GetDebugInfo();
		}

		text += "\n베리어 타입\n";
		foreach (var item in _appliedBarrierList)
		{
			text += item.Value.GetDebugInfo();
		}

		return text;
	}


	public void AddBarrier(BuffBarrier newBarrier, CharacterBase owner)
	{
		if (newBarrier == null || owner == null || !owner.gameObject.activeInHierarchy) return;
		if (owner.statusController.CheckImmuneType(newBarrier.Data.Status_data)) return;

		string duplicationKey = newBarrier.Data.DuplicationPreventID;

		if (_appliedBarrierList.ContainsKey(duplicationKey))
		{
			// Unlike AddBuff, the kept barrier is extended by the new barrier's duration itself,
			// not by the larger of the two times.
			if (_appliedBarrierList[duplicationKey].HasBetterContentAlready(newBarrier))
			{
				_appliedBarrierList[duplicationKey].ExtendLife(newBarrier.Data.DurationTime);
			}
			else
			{
				RemoveBarrier(_appliedBarrierList[duplicationKey]);
				_appliedBarrierList[duplicationKey] = newBarrier;
				newBarrier.StartBuffSequence(owner, this);
				_isOutdated = true;
			}
		}
		else
		{
			_appliedBarrierList.Add(duplicationKey, newBarrier);
			newBarrier.StartBuffSequence(owner, this);
			_isOutdated = true;
		}
	}

	/// <summary>
	/// Each barrier absorbs what it can and returns the rest: 100 damage against barriers absorbing
	/// 30 and then 70 leaves 70, then 0, and the loop stops.
	/// </summary>
	public double ApplyBarrier(double damage)
	{
		double resDamage = damage;
		foreach (var item in _appliedBarrierList)
		{
			var it = item.Value;
			resDamage = it.ReduceBarrierPoint(resDamage);
			// A remainder at or below 0.0001 stops the loop, but that remainder is still returned
			// as is.
			if (resDamage <= 0.0001) break;
		}

		return resDamage;
	}

	internal void RemoveBarrier(BuffBarrier buffBarrier)
	{
		if (buffBarrier.BuffSequenceHandle != null)
		{
			StopCoroutine(buffBarrier.BuffSequenceHandle);
		}

		_appliedBarrierList.Remove(buffBarrier.Data.DuplicationPreventID);
		_isOutdated = true;
	}
}
