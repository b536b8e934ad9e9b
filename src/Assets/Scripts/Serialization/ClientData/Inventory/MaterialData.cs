/// <summary>
/// Holds one material entry in the inventory, keyed by a string metadata id rather than the integer
/// id used by ConsumableData. Each constructor looks up the matching CSV row, and AmountLimit and
/// DismantleIds are read through it. Add and Remove adjust Count without clamping.
/// </summary>
public class MaterialData : IStackableItem, INewTagItem
{
    public const string SCROLL_ID = "compose_scroll";

    public MaterialData(string metaDataId, int count = 0, int id = -1)
    {
        this.ID = id;
        this.MetadataID = metaDataId;
        this.Count = count;
        this.TableData = Singleton.Normal<CSVData>.Instance.GetMaterialDataByID(MetadataID);
    }

    public MaterialData(Boomlagoon.JSON.JSONObject json)
    {
        this.ID = (int)json["id"].Number;
        // Read as a string, so metadata_id must be a JSON string here.
        this.MetadataID = json["metadata_id"].Str;
        this.TableData = Singleton.Normal<CSVData>.Instance.GetMaterialDataByID(MetadataID);
        this.Count = (int)json["count"].Number;
    }

    public int ID
    {
        get; private set;
    }

    public string MetadataID
    {
        get; private set;
    }

    public int Count
    {
        get; private set;
    }

    public int AmountLimit => TableData.AmountLimit;
    public string[] DismantleIds => TableData.DismantleId;
    public CSVData.MaterialData TableData { get; private set; }
    public bool IsNew { get; set; }

    public void Remove(int amount)
    {
        Count -= amount;
    }

    public void Add(int amount)
    {
        Count += amount;
    }
}
