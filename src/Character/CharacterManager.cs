/*
 * Builds two lookups from the parsed character table, one from table id to row and one from
 * resource key to table id, so string lookups go through the id map. LoadData must run before any
 * getter.
 */
using System.Collections.Generic;

public class CharacterManager : Singleton.Normal<CharacterManager>
{
	// intを指定して取得する
	private Dictionary<int, CharacterTableData> _intKeyMap = new Dictionary<int, CharacterTableData>();
	// stringを指定して取得する
	private Dictionary<string, int> _stringKeyMap = new Dictionary<string, int>();

	#region キャラクター取得

	public void LoadData()
	{
		CharacterDataParser parser = new CharacterDataParser ();
		parser.LoadFileData();
		CharacterTableData[] characterTableDatas = parser.LoadCharacter ();
		
		for (int i = 0; i < characterTableDatas.Length; i++) {

			var intId = characterTableDatas[i].tableId;
			// Add throws on a duplicate tableId or ResourceKey, stopping the load partway, and it
			// also throws if LoadData runs a second time.
			_intKeyMap.Add (intId, characterTableDatas[i]);

			var stringId = characterTableDatas[i].ResourceKey;
			_stringKeyMap.Add (stringId, intId);
		}
	}

	public CharacterTableData GetTableData(int tableId)
	{
		CharacterTableData data;
		if (_intKeyMap.TryGetValue (tableId, out data)) {
			return data;
		}
		// A miss returns a new default row instead of null.
		return new CharacterTableData ();
		
	}

	public CharacterTableData GetTableData(string stringKey)
	{
		int intKey;

		if(_stringKeyMap.TryGetValue (stringKey, out intKey))
		{
			return _intKeyMap[intKey];
		}
		// 無いので生成
		CharacterTableData data = new CharacterTableData ();

		return data;
	}

	public int ConverStringKeyToInt(string key)
	{
		// The indexer throws KeyNotFoundException for an unknown key, unlike GetTableData.
		return _stringKeyMap [key];
	}
	#endregion



	
	public Dictionary<int, CharacterTableData> GetCharacterDatas()
	{
		// Returns the live map, so changes made by callers affect later lookups.
		return _intKeyMap;
	}

	// 初期能力値を渡す
	public AbilityStageHero GetCharacterOriginalAbility(string clientID)
	{
		// Both ability lookups throw on an unknown key or id.
		int id = _stringKeyMap [clientID];
		var data = _intKeyMap [id];
		return data.GetCharacterOriginalAbility();
	}

	// 初期の固定ステータスを渡す
	public AbilityStageHero GetCharacterAbility(int originalID)
	{
		var data = _intKeyMap[originalID];
		return data.GetCharacterOriginalAbility();
	}
}
