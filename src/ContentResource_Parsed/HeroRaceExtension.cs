/// <summary>
/// Maps the HUMAN, FURRY, ELF and ORC races to the soul stone group value of the same name. Any
/// other race maps to NONE.
/// </summary>
public static class HeroRaceExtension
{
    public static PlayerData.GroupSoulStoneType ToRaceType(this AbilityDataBase.RACE race)
    {
        switch (race)
        {
            case AbilityDataBase.RACE.HUMAN: return PlayerData.GroupSoulStoneType.HUMAN;
            case AbilityDataBase.RACE.FURRY: return PlayerData.GroupSoulStoneType.FURRY;
            case AbilityDataBase.RACE.ELF: return PlayerData.GroupSoulStoneType.ELF;
            case AbilityDataBase.RACE.ORC: return PlayerData.GroupSoulStoneType.ORC;

            default: return PlayerData.GroupSoulStoneType.NONE;
        }
    }
}
