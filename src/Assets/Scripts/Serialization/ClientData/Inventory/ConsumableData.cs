/// <summary>
/// Holds one consumable entry in the inventory: an ID that defaults to -1, an integer metadata id,
/// a Count, and the CSV row looked up from the metadata id in each constructor. AmountLimit is read
/// through that row. Add and Remove change Count without clamping, so it can drop below zero or
/// exceed AmountLimit.
/// </summary>
public class ConsumableData : IStackableItem, INewTagItem
{
    private int count = 0;

    public ConsumableData(int metaDataId, int count = 0, int id = -1)
    {
        this.ID = id;
        this.MetadataID = metaDataId;
        this.TableData = Singleton.Normal<CSVData>.Instance.GetConsumableDataByID(MetadataID);
        this.Count = count;
    }

    /// <summary>
    /// Numeric JSON fields are cast to int, which drops any fractional part.
    /// </summary>
    public ConsumableData(Boomlagoon.JSON.JSONObject json)
    {
        this.ID = (int)json["id"].Number;
        this.MetadataID = (int)json["metadata_id"].Number;
        this.TableData = Singleton.Normal<CSVData>.Instance.GetConsumableDataByID(MetadataID);
        this.Count = (int)json["count"].Number;
    }

    public int ID
    {
        get; private set;
    }

    public int MetadataID
    {
        get; private set;
    }

    public int Count
    {
        get; private set;
    }

    public CSVData.ConsumableData TableData
    {
        get; private set;
    }

    public int AmountLimit => TableData.AmountLimit;

    public bool IsNew
    {
        get; set;
    }

    public void Remove(int amount)
    {
        Count -= amount;
    }

    public void Add(int amount)
    {
        Count += amount;
    }
}
