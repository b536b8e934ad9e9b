/*
 * Lists a hero's active skills in a fixed array of slots. The skill keys come first and the evolve
 * skill after them; empty keys and basic or enchanted-basic attacks are skipped, and unused slots
 * are hidden.
 */
using UnityEngine;

public class HeroDetailSkill : HeroDetailTabBase
{
	public UISkillListItems[]	_skills;

	protected override void DrawUI(HirableHeroData hirableData)
	{
		string[]	skillKeys = hirableData.TableData.skillKeys;
		int			iSlotIdx = 0;
		for (var i = 0; i < skillKeys.Length; i++)
		{
			if (string.IsNullOrEmpty(skillKeys[i]))
				continue;

			SKILL.ACTION_TYPE eSkillType = Singleton.Normal<CSVData>.Instance.GetSkillData(skillKeys[i]).Actiontype;
			//액티브 스킬만 보여준다.
			if (eSkillType == SKILL.ACTION_TYPE.BASIC || eSkillType == SKILL.ACTION_TYPE.ENCHANTED_BASIC)
				continue;

			// Slots fill in order with no gaps: for keys [empty, a basic skill, an active skill],
			// the active skill lands in slot 0. _skills must hold a slot for every skill shown.
			_skills[iSlotIdx]._index = iSlotIdx;
			_skills[iSlotIdx].gameObject.SetActive(true);
			_skills[iSlotIdx].SetSkill(skillKeys[i]);
			++iSlotIdx;
		}

		if (string.IsNullOrEmpty(hirableData.TableData.evolveSkillKey) == false)
		{
			var eSkillType = Singleton.Normal<CSVData>.Instance.GetSkillData(hirableData.TableData.evolveSkillKey).Actiontype;
			//액티브 스킬만 보여준다.
			if (eSkillType != SKILL.ACTION_TYPE.BASIC && eSkillType != SKILL.ACTION_TYPE.ENCHANTED_BASIC)
			{
				_skills[iSlotIdx]._index = iSlotIdx;
				_skills[iSlotIdx].gameObject.SetActive(true);
				_skills[iSlotIdx].SetSkill(hirableData.TableData.evolveSkillKey);
				++iSlotIdx;
			}
		}

		if (iSlotIdx < _skills.Length)
		{
			for (int i = iSlotIdx; i < _skills.Length; ++i)
			{
				_skills[i].gameObject.SetActive(false);
			}
		}
	}
}
