/*
 * Displays one skill's localized name, description, cooldown and icon from its CSV skill data when
 * SetSkill is called. Start applies the UI font to the three texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillListItems : MonoBehaviour
{
	[SerializeField]
	Text	_titleText;

	[SerializeField]
	Text	_descText;

	[SerializeField]
	Text	_coolText;

	[SerializeField]
	Image	_skillImg;

	string	_skillId;

	public double	_increaseCost;
	public double[]	_baseCost;

	public int	_index;


	void Start()
	{
		_titleText.font = _descText.font = _coolText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
	}

	public void SetSkill(string skillId)
	{
		_skillId = skillId;

		CSVData.SkillData skillData = Singleton.Normal<CSVData>.Instance.GetSkillData(_skillId);

		//타이틀
		_titleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(skillData.NameString);
		
		//설명
		_descText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(skillData.DescriptionString);

		//쿨다운 표시
		if(skillData.Cooldown < 0.001f)
		{
			// Cooldowns under 0.001 count as none and leave the text blank. Any other cooldown is
			// passed as the {0} argument of the localized cooldown template.
			_coolText.text = string.Empty;
		}
		else
		{
			_coolText.text = string.Format(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("skill_desc_cooltime"), skillData.Cooldown.ToString());
		}

		//아이콘 표시
		_skillImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSpriteNoPooling("skill_icon/" + skillData.IconResource);
	}
}
