/*
 * Builds the list of talents a hero uses under one content preset. Initalize fetches the player's
 * active talents for a category and keeps only those whose restricted contents do not block that
 * preset.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talent에 대한 관리, 초기화,사용 등을 제어하는 클래스
/// </summary>

public class TalentController : MonoBehaviour
{
    public delegate void TalentEventHandler(TalentController controller);

    public TalentController()
    {
    }

    /// <summary>
    /// Null until Initalize runs; each Initalize replaces it with a new list.
    /// </summary>
    public List<TalentHolder> Talents { get; private set; }

    public void Instantiated(int heroId, CharacterTableData tempData)
    {
    }

    public void Initalize(string _category, AbilityEnums.PRESET abilityType)
    {
        Talents = new List<TalentHolder>();

        List<TalentData> activeTalents = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetActiveTalents(_category);
        for (int i = 0; i < activeTalents.Count; i++)
        {
            // A true result means the talent is restricted for this preset and is left out.
            if (!CheckRistriction(abilityType, activeTalents[i].TableData.RestrictContents))
            {
                Talents.Add(activeTalents[i].ToTalentHolder());
            }
        }
    }

    /// <summary>
    /// Joins every restricted content into one flag set, then checks the flag tied to the preset:
    /// both league presets use LEAGUE, stage heroes use NORMAL and dungeon heroes use DUNGEON.
    /// Other presets are never restricted. Example: contents LEAGUE and DUNGEON exclude the talent
    /// for HERO_IN_DUNGEON but keep it for HERO_IN_STAGE.
    /// </summary>
    private bool CheckRistriction(AbilityEnums.PRESET preset, CSVData.CONTENT_STYLE[] ristrictedContents)
    {
        // An empty array leaves the set at NONE.
        CSVData.CONTENT_STYLE ristrictedBy = CSVData.CONTENT_STYLE.NONE;

        for (int i = 0; i < ristrictedContents.Length; i++)
        {
            ristrictedBy |= ristrictedContents[i];
        }

        switch (preset)
        {
            case AbilityEnums.PRESET.LEAGUE_ENEMY:
                {
                    if (ristrictedBy.ContainsFlags(CSVData.CONTENT_STYLE.LEAGUE))
                    {
                        return true;
                    }
                }
                break;

            case AbilityEnums.PRESET.LEAGUE_PARTY:
                {
                    if (ristrictedBy.ContainsFlags(CSVData.CONTENT_STYLE.LEAGUE))
                    {
                        return true;
                    }
                }
                break;

            case AbilityEnums.PRESET.HERO_IN_STAGE:
                {
                    if (ristrictedBy.ContainsFlags(CSVData.CONTENT_STYLE.NORMAL))
                    {
                        return true;
                    }
                }
                break;

            case AbilityEnums.PRESET.HERO_IN_DUNGEON:
                {
                    if (ristrictedBy.ContainsFlags(CSVData.CONTENT_STYLE.DUNGEON))
                    {
                        return true;
                    }
                }
                break;


            default:
                break;
        }
        return false;
    }
}
