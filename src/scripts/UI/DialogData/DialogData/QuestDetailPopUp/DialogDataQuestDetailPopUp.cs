/// <summary>
/// Captures everything the quest detail popup shows at construction time. It finds the quest in the
/// player's quest list only if it is an opened quest with this ID, otherwise Data is null. It also
/// reads the quest's table row and turns the artifact buffs into whole percentages by truncating
/// them. The gold buff also adds the quest manager's gold buff, converted from a one-based ratio
/// into a percentage. These values are not recomputed while the popup is open.
/// </summary>
public class DialogDataQuestDetailPopUp : DialogData
{
    public int QuestId { get; private set; }
    public PlayerData.OpenedQuest Data { get; private set; }
    public CSVData.QuestData MetaData { get; private set; }
    public int EarnGoldBuffPercent { get; private set; }
    public int ProductionTimeBuffPercent { get; private set; }
    public int OpenCostBuffPercent { get; private set; }
    public int LevelUpBuffPercent { get; private set; }

    public DialogDataQuestDetailPopUp(int questId) : base(DialogType.QuestDetailPopUp)
    {
        QuestId = questId;
        Data = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.Find(quest => quest is PlayerData.OpenedQuest && quest.ID == QuestId) as PlayerData.OpenedQuest;
        MetaData = Singleton.Normal<CSVData>.Instance.GetQuestData(questId);
        EarnGoldBuffPercent = (int)GetAritfactBuffByType(eArtifactOptionType.quest_gold) + MathExt.FormatOneBaseRatioToPercent(Singleton.MonoBehaviour<QuestManager>.Instance.GoldBuff);
        ProductionTimeBuffPercent = (int)GetAritfactBuffByType(eArtifactOptionType.quest_time);
        OpenCostBuffPercent = (int)GetAritfactBuffByType(eArtifactOptionType.quest_open);
        LevelUpBuffPercent = (int)GetAritfactBuffByType(eArtifactOptionType.quest_level_up);
    }

    private float GetAritfactBuffByType(eArtifactOptionType type)
    {
        return Singleton.Normal<ArtifactManager>.Instance.GetArtifactBuffByType(type);
    }
}
