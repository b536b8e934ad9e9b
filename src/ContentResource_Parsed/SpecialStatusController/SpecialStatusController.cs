/*
 * Tracks two bit masks per character: the status effects currently applied and the effect types it
 * is immune to. It answers checks against both. Buffs such as BuffImmune set and clear the
 * immunity bits, and CheckDamageTypeImmunity maps damage kinds onto the same mask.
 */
using System;
using UnityEngine;

/// <summary>
/// 3. 소프 마이닝과 같은 특수한 상태 이상 (캐릭터 중심)
/// </summary>
public class SpecialStatusController : MonoBehaviour
{
    CharacterBase _chara;

    /// <summary>
    /// Immunity flags are not counted: one UnmarkImmune clears a bit no matter how many MarkImmune
    /// calls set it.
    /// </summary>
    STATUS_EFFECTS _currentStatusImmune;

    public STATUS_EFFECTS _currentStatueEffect;

    private void Awake()
    {
        _chara = GetComponent<CharacterBase>();
    }

    /// <summary>
    /// Only the status mask is reset; immunity bits carry over.
    /// </summary>
    public void Initalize()
    {
        _currentStatueEffect = STATUS_EFFECTS.NONE;
    }

    public void MarkImmune(STATUS_EFFECTS type)
    {
        _currentStatusImmune |= type;
    }

    public void UnmarkImmune(STATUS_EFFECTS type)
    {
        _currentStatusImmune = _currentStatusImmune & ~type;
    }

    /// <summary>
    /// The flags are ORed in, and the result is always true.
    /// </summary>
    public bool MarkStatus(STATUS_EFFECTS statusEffect)
    {
        _currentStatueEffect |= statusEffect;
        return true;
    }

    public void UnmarkStatus(STATUS_EFFECTS statusEffect)
    {
        _currentStatueEffect = _currentStatueEffect & ~statusEffect;
    }

    public bool CheckImmuneType(STATUS_EFFECTS type)
    {
        // True if any bit of type is set. A character immune only to PUSH, queried with
        // PUSH|SILENCE, still returns true.
        if ((_currentStatusImmune & type) != 0)
        {
            return true;
        }
        return false;
    }

    public bool CheckImmuneTypeExact(STATUS_EFFECTS type)
    {
        // Requires the whole mask to equal type. A character immune to PUSH and SILENCE returns
        // false for a query of PUSH alone.
        if (_currentStatusImmune == type)
        {
            return true;
        }
        return false;
    }

    internal bool HasStatusEffect(STATUS_EFFECTS sEffect)
    {
        // True when any requested bit is active.
        if ((sEffect & _currentStatueEffect) != 0)
        {
            return true;
        }
        return false;
    }

    public string GetDebugText()
    {
        string txt = "이뮨 타입\n";
        foreach (STATUS_EFFECTS enumType in Enum.GetValues(typeof(STATUS_EFFECTS)))
        {
            if (_currentStatusImmune.ContainsFlags(enumType))
            {
                txt += enumType.ToString() + ",";
            }
        }
        txt += "\n\n 현재 상태 이상 \n";
        foreach (STATUS_EFFECTS enumType in Enum.GetValues(typeof(STATUS_EFFECTS)))
        {
            if (_currentStatueEffect.ContainsFlags(enumType))
            {
                txt += enumType.ToString() + " ";
            }
        }

        return txt;
    }
    internal bool CheckDamageTypeImmunity(HitDataBase.APPLY_TYPE dType)
    {
        // Physics maps to P_DMG, magic to M_DMG and heal to HEAL. Any other apply type logs an
        // error and is treated as not immune.
        switch (dType)
        {
            case HitDataBase.APPLY_TYPE.PHYSICS:
                if (CheckImmuneType(STATUS_EFFECTS.P_DMG))
                {
                    return true;
                }
                break;
            case HitDataBase.APPLY_TYPE.MAGIC:
                if (CheckImmuneType(STATUS_EFFECTS.M_DMG))
                {
                    return true;
                }
                break;
            case HitDataBase.APPLY_TYPE.HEAL:
                if (CheckImmuneType(STATUS_EFFECTS.HEAL))
                {
                    return true;
                }
                break;
            default:
                Debug.LogError("이 데미지 타입은 받을 수 없습니다.");
                break;
        }
        return false;
    }
}
