/*
 * Totals the option values of every artifact the player owns, grouped by option type, so other
 * code can look them up as buffs. Each rebuild clears and reseeds the map before summing, then
 * sends a change notification.
 */
using System.Collections.Generic;
public class ArtifactManager : Singleton.Normal<ArtifactManager>
{
    // < 옵션 타입, 현재 보유한 해당 옵션 타입들의 값의 합 >.
    public Dictionary<eArtifactOptionType, float> PossesionArtifactOptionMap;
    public ArtifactManager() { }
    // 유물옵션 맵에 옵션타입별 유물들의 옵션 합을 넣음. 
    public void SetPosseseionsOfArtifacts()
    {
        if (PossesionArtifactOptionMap != null)
            PossesionArtifactOptionMap.Clear();
        else
        {
            PossesionArtifactOptionMap = new Dictionary<eArtifactOptionType, float>();
        }

        // Seeds every type from quest_gold's value up to 40 with zero, so the += below finds an
        // existing entry. An option type parsed outside that range would make the += throw
        // KeyNotFoundException.
        for (eArtifactOptionType i = eArtifactOptionType.quest_gold; (int)i < 41; ++i)
        {
            PossesionArtifactOptionMap[i] = 0;
        }

        PlayerData.ArtifactData[] artifactDatas = MainGameManager.Instance.PlayerData.GetAllArtifacts();

        if (artifactDatas != null)
        {
            for (int i = 0; i < artifactDatas.Length; ++i)
            {
                for (int j = 0; j < artifactDatas[i].Options.Length; ++j)
                {
                    eArtifactOptionType _temp = EnumUtility.Parse<eArtifactOptionType>(artifactDatas[i].Options[j].Type);
                    // Each option adds its value at the artifact's current level; for example, two
                    // artifacts giving 5 and 3 to one type leave 8 there.
                    PossesionArtifactOptionMap[_temp] += (artifactDatas[i].Options[j].GetOptionValueOfCurrentLevel(artifactDatas[i].CurrentLevel));
                }
            }
            NotificationCenter.Instance.Notify(NotificationCenter.Subject.ArtifactPropertyChange);
        }
    }

    // 현재 유물 옵션 맵에 주어진 옵션 타입 에 대한 값을 return.
    public float GetArtifactBuffByType(eArtifactOptionType type)
    {
        // Requires SetPosseseionsOfArtifacts to have run first; a type that was not seeded there
        // throws.
        return PossesionArtifactOptionMap[type];
    }
}
