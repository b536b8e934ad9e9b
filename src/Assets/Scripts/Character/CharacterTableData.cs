using static CSVData;
using UnityEngine;

public class CharacterTableData
{
	public enum ATTACK_TYPE
	{
		NONE,
		PHYSICAL,
		MAGICAL,
	}
	
	public int tableId;
	public int PositionOrder;

	public string ResourceKey;
	public string CharacterCategory;
	public bool BasicHero;
    public ATTACK_TYPE AttackType;
	public float CharacterSize;
	public int EvolveCharacterMetadataID;
	public string CharacterIconResource;

	/// <summary>
	/// 캐릭터의 정확한 모델을 출력하기 위해서는 해당 정보를 이용해서 Resource폴더의 모델을 찾아야한다.
	/// </summary>
	public string _characterModelResource;
	public string CharacterModelskin;
	public string[] skillKeys;
	public string evolveSkillKey;
	public float HeroEnchantBasicCost;
	public float HeroEnchantIncreaseRate;

	/// <summary>
	/// 캐릭터 별로 다른 AI 수행 거리
	/// </summary>
	public float AiRange;

	/// <summary>
	/// 등급
	/// </summary>
	public int Grade;

	// 진화가능여부
	public bool Evolve;

	public AbilityStyleOneBased TableAbilityValue;
    public CharacterDescription Description;
    public CharacterProfile Profile;
	/// <summary>
	/// The path has no "shop_icon" prefix, so it loads from Resources under images/character_icon/
	/// and is cached by ResourceManager.
	/// </summary>
	public Sprite GetCharacterSlotIcon()
	{
		return Singleton.Normal<ResourceManager>.Instance.LoadSprite("character_icon/" + CharacterIconResource);
	}

	/// <summary>
	/// Builds a new AbilityStageHero on every call from this row's ability, description and profile
	/// fields.
	/// </summary>
	public AbilityStageHero GetCharacterOriginalAbility()
	{
		return new AbilityStageHero {TableAbilityValue =TableAbilityValue, Desc = Description,Profile=Profile};
	}
}
