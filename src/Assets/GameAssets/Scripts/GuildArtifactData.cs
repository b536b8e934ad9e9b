/*
 * Holds a guild artifact's level and builds one option per option id that CSVData lists for the
 * artifact. Each option's value grows linearly with the artifact level from its metadata Base.
 * Upgrade raises the level and rebuilds every option so that the options carry the new level.
 */
using System.Collections.Generic;
using UnityEngine;
using static CSVData;

public class GuildArtifactOptionData
{
    private int level = 0;

    public GuildArtifactOptionData(int id, int level)
    {
        this.MetaDataId = id;
        this.level = level;
    }

    public int MetaDataId { get; private set; }
    public CSVData.GuildArtifactOptionData MetaData { get { return Singleton.Normal<CSVData>.Instance.GetGuildArtifactOptionMetaDataById(MetaDataId); } }

    public float Value
    {
        get
        {
            // Levels 0 and 1 both give the plain Base value. For example, at level 3 with Base 10
            // and IncreasePerLevel 2, the value is 10 + 2×2 = 14.
            int level = this.level <= 0 ? 0 : this.level - 1;
            return MetaData.Base + (MetaData.IncreasePerLevel * level);
        }
    }
}

public class GuildArtifactData
{
    public GuildArtifactData(int metaDataId, int level)
    {
        MetaDataId = metaDataId;
        Level = level;
        Options = new List<GuildArtifactOptionData>();

        RefreshOption();
    }

    public int MetaDataId { get; private set; }
    public CSVData.GuildArtifactData MetaData { get { return Singleton.Normal<CSVData>.Instance.GetGuildArtifactMetaDataById(MetaDataId); } }
    public int Level { get; private set; }
    public List<GuildArtifactOptionData> Options { get; private set; }

    public void Upgrade()
    {
        ++Level;
        // The options are cleared before they are rebuilt; otherwise the old options would stay in
        // the list as duplicates.
        Options.Clear();
        RefreshOption();
    }

    void RefreshOption()
    {
        var dics = Singleton.Normal<CSVData>.Instance.GetGuildArtifactOptionsById(MetaDataId);
        foreach (var dic in dics)
        {
            Options.Add(new GuildArtifactOptionData(dic.Key, Level));
        }
    }
}
