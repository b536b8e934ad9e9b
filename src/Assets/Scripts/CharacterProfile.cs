/*
 * Stores a character's area, gender, race and class enum values and loads the matching UI icon
 * sprite for each through the ResourceManager singleton.
 */
using UnityEngine;

[System.Serializable]
public class CharacterProfile
{
	public AbilityDataBase.AREA Area;
	public AbilityDataBase.GENDER Gender;
	public AbilityDataBase.RACE Race;
	public AbilityDataBase.CLASS Class;

	public CharacterProfile()
	{
	
	}

	public CharacterProfile Clone()
	{
		// A shallow copy is enough because every field is an enum value.
		return (CharacterProfile)MemberwiseClone();
	}

	public Sprite GetClassIcon()
	{
		// The path uses the lowercased enum name, so a class value named Knight would load
		// ui/icon_class_knight.
		return Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_class_{0}", Class.ToString().ToLower()));
	}

	public Sprite GetAreaIcon()
	{
		return Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_area_{0}", Area.ToString().ToLower()));
	}

	public Sprite GetRaceIcon()
	{
		return Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_race_{0}", Race.ToString().ToLower()));
	}

	public Sprite GetGenderIcon()
	{
		return Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_gender_{0}", Gender.ToString().ToLower()));
	}
}
