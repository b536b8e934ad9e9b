/*
 * Keeps a character's skills in four dictionaries by action type, filled from table data and
 * reshaped by talents, and chooses each attack. A playing non-passive skill blocks everything;
 * otherwise a ready active skill goes first unless the character is silenced, then an enchanted
 * basic attack while an enchant tweaker is registered, then a ready basic attack. The chosen skill
 * is held in _skillPlayed until ReleaseSkill or TryCancleCurrentSkill clears it. Instantiated
 * fills the dictionaries; Initalize then applies talents, resets every skill and clears tweakers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ER.ScriptWizard;

public class SkillController : MonoBehaviour
{
    /// <summary>
    /// Buffs such as BuffEnchantBasicAttack register here. The list keeps duplicates in the order
    /// they were registered.
    /// </summary>
    List<ISkillControllerTweaker> _tweakers = new List<ISkillControllerTweaker>();

    private Dictionary<string, CharacterSkill> _activeSkills = new Dictionary<string, CharacterSkill>();
    private Dictionary<string, CharacterSkill> _baseAttackSkills = new Dictionary<string, CharacterSkill>();
    /// <summary>
    /// Enchanted basic attacks are never picked from this dictionary directly; they are drawn
    /// through the shuffled cache.
    /// </summary>
    private Dictionary<string, CharacterSkill> _originalEnchantedBaseAttackSkills = new Dictionary<string, CharacterSkill>();
    private Dictionary<string, CharacterSkill> _passiveSkills = new Dictionary<string, CharacterSkill>();

    private CharacterSkill EnchantedBasicAttack
    {
        get
        {
            // 추출모드랑 다른점 : 추출 모드는 상황에 따라 OnConditioning 해주어야 하지만
            // 실제 컨텐츠에서는 항상 추출해 쓸 수 있게 한다.
            // 쓰고 제거하는 거 때문에 인덱스 -1 검출 오류가 있어 아래와 같이 처리,
            if (_enchantAttackRamdomizeCache.Count == 0)
            {
                // An empty cache is refilled with a shuffled copy of every enchanted attack, so
                // each one is used once per cycle before any repeats. With no enchanted attacks,
                // index 0 would throw; the caller's Count check keeps that from happening.
                _enchantAttackRamdomizeCache = _originalEnchantedBaseAttackSkills.Values.ToList().Shuffle();
            }

            CharacterSkill lastone = _enchantAttackRamdomizeCache[0];
            _enchantAttackRamdomizeCache.RemoveAt(0);
            return lastone;
        }
    }
    //Radish 용으로 1회사용시 제거. 1회사용시 리필.
    private List<CharacterSkill> _enchantAttackRamdomizeCache = new List<CharacterSkill>();

    /// <summary>
    /// Rebuilt on each access as a new merged list of active and basic skills.
    /// </summary>
    private List<CharacterSkill> ExecutableSkills
    {
        get
        {
            Dictionary<string, CharacterSkill>[] useSkills
                = new Dictionary<string, CharacterSkill>[] { _activeSkills, _baseAttackSkills };
            return ListUtility.MergeList(useSkills);
        }
    }

    private List<CharacterSkill> EverySkills
    {
        get
        {
            Dictionary<string, CharacterSkill>[] useSkills
                = new Dictionary<string, CharacterSkill>[] { _passiveSkills, _activeSkills, _baseAttackSkills, _originalEnchantedBaseAttackSkills };
            return ListUtility.MergeList(useSkills);
        }
    }

    public void OnCooltimeUpdated(double coolTimeAbility)
    {
        // Cooldown speed is the inverse of the ability: 1.25 gives a scaler of 0.8. Basic and
        // enchanted attacks are not rescaled here.
        float coolScaler = 1f / (float)coolTimeAbility;
        foreach (KeyValuePair<string, CharacterSkill> skill in _activeSkills)
        {
            skill.Value.CoolTimer.ScaleTimer(coolScaler);
        }

        foreach (KeyValuePair<string, CharacterSkill> skill in _passiveSkills)
        {
            skill.Value.CoolTimer.ScaleTimer(coolScaler);
        }
    }

    /// <summary>
    /// The skill currently playing, or null. A non-passive skill held here blocks
    /// TryExecuteAnySkill.
    /// </summary>
    CharacterSkill _skillPlayed;

    public void Instantiated(CharacterBase caster, CharacterTableData tempData)
    {
        // Clearing first means a repeated call rebuilds from the table rather than piling onto old
        // entries.
        _activeSkills.Clear();
        _baseAttackSkills.Clear();
        _originalEnchantedBaseAttackSkills.Clear();
        _passiveSkills.Clear();

        for (int i = 0; i < tempData.skillKeys.Length; i++)
        {
            BuildRequiredSkill(caster, tempData.skillKeys[i]);
        }

        // The evolve skill goes through the same routing, and an empty key is skipped.
        BuildRequiredSkill(caster, tempData.evolveSkillKey);
    }

    public void Initalize(CharacterBase owner, List<TalentHolder> talents)
    {
        // Cancels whatever is playing, of any action type, without resetting its cooldown, before
        // the skills are changed.
        TryCancleCurrentSkill(owner, SKILL.ACTION_TYPE.EVERY, false);

        // Each call applies every talent to one dictionary, so talents that add skills call
        // Add(owner) once per dictionary, four times in all.
        ApplyTalent(ref _activeSkills, talents, owner);
        ApplyTalent(ref _baseAttackSkills, talents, owner);
        ApplyTalent(ref _originalEnchantedBaseAttackSkills, talents, owner);
        ApplyTalent(ref _passiveSkills, talents, owner);

        // Resetting runs after the talent changes, so it covers the final skill set.
        List<CharacterSkill> skills = EverySkills;
        for (int i = 0; i < skills.Count; i++)
        {
            skills[i].ResetSkill();
        }

        // The cache is refilled unshuffled here, so the first cycle after Initalize follows
        // dictionary order.
        _enchantAttackRamdomizeCache = _originalEnchantedBaseAttackSkills.Values.ToList();
        _tweakers.Clear();
    }

    /// <summary>
    /// Order matters: removals run before additions, then skill mods, then hit-result links, and
    /// finally hit-result mods on the resulting dictionary.
    /// </summary>
    private void ApplyTalent(ref Dictionary<string, CharacterSkill> skills, List<TalentHolder> talents, CharacterBase owner)
    {
        List<ITalentSkillRemove> talentsRemoveSkill = TalentHolder.ExtractTalentInterface<ITalentSkillRemove>(talents);
        for (int i = 0; i < talentsRemoveSkill.Count; i++)
        {
            talentsRemoveSkill[i].Delete(ref skills);
        }

        List<ITalentSkillAdd> talentsAddSkill = TalentHolder.ExtractTalentInterface<ITalentSkillAdd>(talents);
        for (int i = 0; i < talentsAddSkill.Count; i++)
        {
            talentsAddSkill[i].Add(owner);
        }

        List<ITalentSkillMod> talentsModSkill = TalentHolder.ExtractTalentInterface<ITalentSkillMod>(talents);
        for (int i = 0; i < talentsModSkill.Count; i++)
        {
            talentsModSkill[i].Mod();
        }

        List<ITalentHitresultLink> talentHitresultLink = TalentHolder.ExtractTalentInterface<ITalentHitresultLink>(talents);
        for (int i = 0; i < talentHitresultLink.Count; i++)
        {
            talentHitresultLink[i].Link(skills);
        }

        List<ITalentHitresultMod> talentHitresultMod = TalentHolder.ExtractTalentInterface<ITalentHitresultMod>(talents);
        for (int i = 0; i < talentHitresultMod.Count; i++)
        {
            talentHitresultMod[i].Mod(skills);
        }
    }

    public void BuildRequiredSkill(CharacterBase target, string skillString)
    {
        // Null or empty keys are ignored, which lets an absent evolve skill pass through.
        if (string.IsNullOrEmpty(skillString))
        {
            return;
        }
        CSVData.SkillData skillData = Singleton.Normal<CSVData>.Instance.GetSkillData(skillString);

        // The skill object is built before the duplicate check. A repeated Id keeps the first
        // entry, and the new object is dropped.
        CharacterSkill temp = new CharacterSkill(target, skillData);

        switch (skillData.Actiontype)
        {
            case SKILL.ACTION_TYPE.PASSIVE:
                {
                    if (!_passiveSkills.ContainsKey(skillData.Id))
                        _passiveSkills[skillData.Id] = temp;
                }
                break;
            case SKILL.ACTION_TYPE.ACTIVE:
                {
                    if (!_activeSkills.ContainsKey(skillData.Id))
                        _activeSkills[skillData.Id] = temp;
                }
                break;
            case SKILL.ACTION_TYPE.BASIC:
                {
                    if (!_baseAttackSkills.ContainsKey(skillData.Id))
                        _baseAttackSkills[skillData.Id] = temp;
                }
                break;
            case SKILL.ACTION_TYPE.ENCHANTED_BASIC:
                {
                    if (!_originalEnchantedBaseAttackSkills.ContainsKey(skillData.Id))
                        _originalEnchantedBaseAttackSkills[skillData.Id] = temp;
                }
                break;

            // Any action type outside the four handled ones throws an exception that names the
            // skill.
            default: throw new Exception("ACTION_TYPE isn' defined on " + skillData.NameString);
        }
    }

    public void ReleaseSkill(CharacterSkill skill)
    {
        // Only the instance currently held is released. Any other skill logs an error and leaves
        // _skillPlayed unchanged.
        if (_skillPlayed == skill)
        {
            _skillPlayed = null;
        }
        else
        {
            Debug.LogError("The skill " + skill.SkillData.NameString
                + "cannot be removed because it's different with" + (_skillPlayed == null ? "null" : _skillPlayed.SkillData.NameString));
        }
    }

    public void SetSkillControllerTweaker(ISkillControllerTweaker tweaker)
    {
        _tweakers.Add(tweaker);
    }

    public void RemoveSkillControllerTweaker(ISkillControllerTweaker tweaker)
    {
        _tweakers.Remove(tweaker);
    }

    public bool TryExecuteSkill(CharacterBase caster, double attackSpeed)
    {
        CharacterSkill executed = TryExecuteAnySkill(caster, this, (float)attackSpeed);

        if (executed == null)
        {
            return false;
        }
        // Holding the skill here is what blocks later non-passive execution until it is released
        // or cancelled.
        _skillPlayed = executed;
        return true;
    }

    /// <summary>
    /// Returns the first skill that starts, in the priority order active, enchanted, basic. Within
    /// one kind, the dictionary's enumeration order decides.
    /// </summary>
    private CharacterSkill TryExecuteAnySkill(CharacterBase executor, SkillController skillController, float attackSpeed)
    {
        // 액티브 스킬이나 버프스킬이 사용중일 때는 어떤 스킬도 사용할 수 없다. 바로 종료.
        if (_skillPlayed != null && _skillPlayed.SkillData.Actiontype != SKILL.ACTION_TYPE.PASSIVE)
        {
            return null;
        }
        // 사일런스 상태가 아닐 때만 사용 가능 : SP 스킬 시전판단
        if (!executor.CheckStatusEffect(STATUS_EFFECTS.SILENCE))
        {
            foreach (KeyValuePair<string, CharacterSkill> active in _activeSkills)
            {
                if (active.Value.IsCoolEnded == false)
                {
                    continue;
                }

                if (!active.Value.CheckAvailableActiveSkill(executor))
                {
                    continue;
                }

                // The first active skill that is off cooldown and available wins; no other active
                // skill is tried in that call.
                return active.Value.ExecuteSkill(executor, skillController, attackSpeed);
            }
        }

        // ChangingSkill 적용
        if (_originalEnchantedBaseAttackSkills.Count > 0)
        {
            // Only the first registered enchant tweaker is charged, even when several are active.
            var tweaker = _tweakers.FirstOrDefault(p => p is IEnchantBasicAttack);
            if (tweaker != null)
            {
                (tweaker as IEnchantBasicAttack).EnchantUsed();
                // The charge is spent before execution, and no cooldown is checked for enchanted
                // attacks.
                return EnchantedBasicAttack.ExecuteSkill(executor, skillController, attackSpeed);
            }
        }

        // 평타 판단 
        foreach (KeyValuePair<string, CharacterSkill> baseAttack in _baseAttackSkills)
        {
            // Basic attacks are gated by cooldown only; the availability check applies just to
            // active skills.
            if (baseAttack.Value.IsCoolEnded == true)
            {
                return baseAttack.Value.ExecuteSkill(executor, skillController, attackSpeed);
            }
        }

        return null;
    }

    /// <summary>
    /// Passives run at once, outside _skillPlayed. Each available passive is reset, then fires
    /// every hit-result unit in list order.
    /// </summary>
    public void ExecutePassiveSkill(CharacterBase caster)
    {
        foreach (KeyValuePair<string, CharacterSkill> passiveSkill in _passiveSkills)
        {
            if (!passiveSkill.Value.CheckAvailableActiveSkill(caster))
            {
                continue;
            }

            passiveSkill.Value.ResetSkill();

            for (int j = 0; j < passiveSkill.Value.HitResultUnits.Count; j++)
            {
                passiveSkill.Value.ExecuteHitresultUnit(caster, passiveSkill.Value.HitResultUnits[j]);
            }
        }
    }

    public bool TryCancleCurrentSkill(CharacterBase caster, SKILL.ACTION_TYPE skillsToCancle, bool WantResettingCooltime)
    {
        if (_skillPlayed == null)
        {
            return false;
        }

        // A cancel request applies only when its action type matches the playing skill's, as
        // judged by EnumUtility.IsMatch; otherwise nothing changes.
        if (!EnumUtility.IsMatch(skillsToCancle, _skillPlayed.SkillData.Actiontype))
        {
            return false;
        }

        _skillPlayed.CancleSkill(caster, this, WantResettingCooltime);
        _skillPlayed = null;
        return true;
    }

    public void ForecedCooltimeEnd()
    {
        // Only active and basic skills are forced off cooldown; passive and enchanted skills keep
        // their timers.
        for (int i = 0; i < ExecutableSkills.Count; i++)
        {
            ExecutableSkills[i].CoolTimer.SetCoolFinished();
        }
    }

    public bool IsUsingActiveSkillSoImmuneFromPushEffect
    {
        get
        {
            // Only ACTIVE skills count; a playing basic attack returns false.
            if (_skillPlayed != null && _skillPlayed.SkillData.Actiontype == SKILL.ACTION_TYPE.ACTIVE)
            {
                return true;
            }
            return false;
        }
    }
}
