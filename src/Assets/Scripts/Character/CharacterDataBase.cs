/// <summary>
/// What the battle spawns a character from (CharacterBase.Instantiated): its row of the character table.
/// </summary>
public abstract class CharacterDataBase
{
	protected CharacterDataBase(int tableId)
	{
		TableId = tableId;
		LoadTableData();
	}

	/// <summary>The character table id (hero_metadata_id for a hero).</summary>
	public int TableId { get; protected set; }

	public CharacterTableData TableData { get; private set; }

	/// <summary>Reads TableData for TableId again: a promotion or an evolution makes the hero another row.</summary>
	protected void LoadTableData()
	{
		TableData = Singleton.Normal<CharacterManager>.Instance.GetTableData(TableId);
	}
}
