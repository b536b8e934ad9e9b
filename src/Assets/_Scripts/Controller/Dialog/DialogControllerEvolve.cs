/*
 * Shows the evolution confirmation for one owned hero. Build looks up the hero's table row and its
 * evolution target, then fills in the target's icon, name, added skill and the gem price. Update
 * keeps the evolve button enabled only while the player's gems cover that price. EvolveHero also
 * requires a minimum enchant level before calling the server. On success, the server's hero id,
 * target table id and remaining gems are written into player data and the dialog closes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 전직 다이얼로그 
/// </summary>
public class DialogControllerEvolve : DialogController
{

	/// <summary>
	/// 진화전 히어로 및 진화된 후 스킬 이미지 
	/// </summary>
	public Image HeroIcon;
	public Image SkillIcon;

	/// <summary>
	/// 진화로 인해 추가되는 스킬 
	/// </summary>
	public Text AdditionalSkill;

	// 타이틀 텍스트 및 전직, 취소 버튼 텍스트 
	public Text TitleText;
	public Text EvolveText;
	public Text CancelText;
	public Text EvolveExplanation;

	/// <summary>
	/// 스킬의 이름과 설명 텍스트 
	/// </summary>
	public Text SkillName;
	public Text SkillDescriptionText;

	// 영웅의 이름 
	public Text NameText;

	// 진화 Cost, Evolve 버튼 
	public Text Cost;
	public Button EvolveBtn;

	/// <summary>
	/// Gem price read in Build. It is 0 until then, so Update enables the button for any gem count
	/// before the first Build.
	/// </summary>
	int evolveCost;


	DialogDataEvolve Data
    {
		get;
		set;
    }
    public override void Build(DialogData data)
    {
		// Any other data type is rejected with an error log, and the previous Data stays in place.
		if(data is DialogDataEvolve == false)
        {
			Debug.LogError("Invalid dialog data!");
			return;
        }

		Data = data as DialogDataEvolve;

		AdditionalSkill.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.AdditionalSkill);
		TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.EvolveTitle);
		EvolveExplanation.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.EvolveExplanation);
		EvolveText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.Evolve);
		CancelText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.Cancel);

		// The price comes from the event constants under evolve_gem_price and is read again on
		// every Build.
		evolveCost = Singleton.Normal<EventManager>.Instance.GetConstantValue("evolve_gem_price");
		Cost.text = evolveCost.ToString();

		CharacterTableData baseHero = Singleton.Normal<CharacterManager>.Instance.GetTableData(Data.previousTableId);
		// Everything shown describes the evolved form, found through the base row's
		// EvolveCharacterMetadataID.
		CharacterTableData targetHero = Singleton.Normal<CharacterManager>.Instance.GetTableData(baseHero.EvolveCharacterMetadataID);

		HeroIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("character_icon/{0}", targetHero.CharacterIconResource));
		// The icon is sized to three times its sprite rect; for example, a 32×32 sprite becomes
		// 96×96.
		HeroIcon.rectTransform.sizeDelta = HeroIcon.sprite.rect.size * 3;

		SkillIcon.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("{0}{1}", "skill_icon/", Singleton.Normal<CSVData>.Instance.GetSkillData(targetHero.evolveSkillKey).IconResource));

		NameText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(targetHero.Description.CharacterNameKey);

		//evolve skill info 
		CSVData.SkillData skillData = Singleton.Normal<CSVData>.Instance.GetSkillData(targetHero.evolveSkillKey);
		SkillName.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(skillData.NameString);
		SkillDescriptionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(skillData.DescriptionString);
	}

    public void Update()
    {
		// Re-evaluated every frame so the button follows gem changes while the dialog is open.
		// EvolveHero itself does not check gems.
		if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gem >= evolveCost)
			EvolveBtn.interactable = true;
		else
			EvolveBtn.interactable = false;
    }

    public void EvolveHero()
	{
		UISoundController.Play(UISoundType.Button);
       // Below EvolveAtLeastLevel, a fading alert is pushed to the front and no request is sent.
       if(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByTableID(Data.previousTableId).EnchantLevel < ConstantValue.EvolveAtLeastLevel)
        {
			//too low enchant level 
			DialogDataFadeAlert evolveAlertDialog = new DialogDataFadeAlert(Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(ConstantValue.EvolveTooLowEnchantLevelAlert));
			Singleton.Normal<DialogManager>.Instance.PushFirst(evolveAlertDialog);
			return;
        }

		// The server is sent the owned hero's Id, not the table id the dialog was built with.
		APIHelper.HeroEvolve(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByTableID(Data.previousTableId).Id, OnSucessEvolve, OnFailedEvolve);
	}

	private void OnSucessEvolve(Boomlagoon.JSON.JSONObject obj)
    {
		// hero_id identifies the owned hero, and hero_metadata_id is the table row it becomes.
		int heroId = (int)(obj["hero_id"].Number);
		int prevHeroTableID = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroId).TableId;
		int targetHeroTableID = (int)(obj["hero_metadata_id"].Number);
		// The server's remaining gem total replaces the local value; evolveCost is not subtracted
		// locally.
		int remainingGem = (int)(obj["gem"].Number);

        //Unit Evolution

        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SetGem(remainingGem);
		// The owned hero switches to the target table row, then the evolved-hero count is
		// rechecked before the dialog closes.
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.
			GetHirableCharacterDataByID(heroId).Evolve(targetHeroTableID);
		Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.
			CheckEvolvedHeroCount();		
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Evolve);
	}

	private void OnFailedEvolve(Boomlagoon.JSON.JSONObject obj)
    {
    }


	public void OnClickCloseButton()
    {
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Evolve);
    }


}
