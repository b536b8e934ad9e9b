/*
 * Reads monster group rows made of a group id followed by repeating triples of character key,
 * spawn x and spawn y. Each triple becomes a LocalCharaData inside a MonsterGroupData, and parsed
 * groups accumulate until GetMonsterGroups copies them out.
 */
using System.Collections.Generic;

public class MonsterGroupData
{
    public MonsterGroupData(int groupID, LocalCharaData[] monsterDatas)
    {
        GroupID = groupID;
        MonsterDatas = monsterDatas;
    }

    public int GroupID { get; private set; }
    public LocalCharaData[] MonsterDatas { get; private set; }
}

public class MonsterGroupDataParser : CSVParser
{
    private string _baseFileName = "monster_group";

    private List<MonsterGroupData> _monsterGroups = new List<MonsterGroupData>();

    public override void LoadFileData()
    {
        LoadFile(_baseFileName, false, false);
    }

    public override void Parse(string[] inputData)
    {
        int idx = 0;

        int groupID = System.Convert.ToInt32(inputData[idx++]);

        List<LocalCharaData> charaDatas = new List<LocalCharaData>();
        // Stops at the first empty key cell or at the end of the row. For example
        // 7,slime,1.5,2,orc,,3 yields group 7 with slime at (1.5, 2) and orc at (0, 3).
        while (true)
        {
            LocalCharaData charaData = ParseMemberXYOrder(inputData, ref idx);

            if (charaData != null)
                charaDatas.Add(charaData);
            else
                break;
        }

        _monsterGroups.Add(new MonsterGroupData(groupID, charaDatas.ToArray()));
    }

    /// <summary>
    /// Defers to the base key check unchanged.
    /// </summary>
    public override bool VarifyKey(string keyValue)
    {
        return base.VarifyKey(keyValue);
    }

    public LocalCharaData ParseMemberXYOrder(string[] inputData, ref int idx)
    {
        LocalCharaData localCharaData = null;

        // Only the key cell is bounds-checked, so a key must be followed by both coordinate cells.
        // Empty coordinates become 0.
        if (idx < inputData.Length && !string.IsNullOrEmpty(inputData[idx]))
        {
            localCharaData = new LocalCharaData(Singleton.Normal<CharacterManager>.Instance.ConverStringKeyToInt(inputData[idx++]));

            float spawnX = string.IsNullOrEmpty(inputData[idx++]) ? 0 : float.Parse(inputData[idx - 1], System.Globalization.CultureInfo.InvariantCulture);
            float spawnY = string.IsNullOrEmpty(inputData[idx++]) ? 0 : float.Parse(inputData[idx - 1], System.Globalization.CultureInfo.InvariantCulture);

            localCharaData.SpawnPosition = new UnityEngine.Vector2(spawnX, spawnY);
        }

        return localCharaData;
    }

    public MonsterGroupData[] GetMonsterGroups()
    {
        return _monsterGroups.ToArray();
    }
}
