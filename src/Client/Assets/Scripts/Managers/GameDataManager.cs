/*
 * Loads static game data at startup and serves lookups of hit results and monster groups by key;
 * it also reconciles achievements completed on the server. Initialize must run first, since it
 * fills _hitResultData and _monsterData, which the getters read without null checks. Achievement
 * completion is asynchronous: the list request passes its result to
 * OnSuccessGetCompletAchievementList, which removes data for each completed id.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;

public class GameDataManager : Singleton.Normal<GameDataManager>
{
	private Dictionary<string, HitDataBase> _hitResultData;
	private Dictionary<int, LocalCharaData[]> _monsterData = new Dictionary<int, LocalCharaData[]>();

	public GameDataManager()
	{
	}

	/// <summary>
	/// Initializes CSVData before the other loaders, then loads character data, hit results and
	/// monster groups in that order.
	/// </summary>
	public void Initialize()
	{
		Singleton.Normal<CSVData>.Instance.Initialize();
		var monsterParser = new MonsterGroupDataParser();
		Singleton.Normal<CharacterManager>.Instance.LoadData();
		_hitResultData = new HitResultParser().LoadHitResultData();
		
		monsterParser.LoadFileData();
		var monsters = monsterParser.GetMonsterGroups();
		for (int i = 0; i < monsters.Length; ++i)
		{
			var key = monsters[i].GroupID;
			var charaDatas = monsters[i].MonsterDatas;
			// Dictionary.Add throws on a repeated GroupID, and on any key already present if
			// Initialize runs again.
			_monsterData.Add(key, charaDatas);

		}


	}

	public void GetAcheivementCompleteList()
	{
		APIHelper.AcheivementCompleteList(OnSuccessGetCompletAchievementList, OnFailed);
	}

	public HitDataBase GetHitResult(string key)
	{
		if ( _hitResultData.ContainsKey(key))
		{
			return _hitResultData[key];
		}

		return null;
	}

	/// <summary>
	/// Like GetHitResult, but returns the entry's Clone() rather than the stored object; returns
	/// null for an unknown key.
	/// </summary>
	public HitDataBase CloneHitResult(string key)
	{
		if ( _hitResultData.ContainsKey(key))
		{
			return _hitResultData[key].Clone();
		}

		return null;
	}

	public LocalCharaData[] GetMonstersData(int key)
	{
		LocalCharaData[] ret;
		if ( _monsterData.TryGetValue(key, out ret) )
		{
			return ret;
		}

		return null;
	}

	/// <summary>
	/// Removes the first uncompleted achievement of the same type as the achievement for
	/// metadataID.
	/// </summary>
	public void DeleteAchievementData(int metadataID)
	{
		var achievementData = Singleton.Normal<CSVData>.Instance.AchievementDatas[metadataID];
		var type = achievementData.Type;

		Singleton.Normal<CSVData>.Instance.RemoveUnCompletedAchievementAtFirstByType(type);
	}

	#region Callback

	public void OnSuccessGetCompletAchievementList(JSONObject json)
	{
		var completedAchievementID = json["result"].Array;
				
		foreach (var achievementID in completedAchievementID)
		{
			var id = (int)achievementID.Number;
			var achievementData = Singleton.Normal<CSVData>.Instance.GetAchievementDataById(id);
			var type = achievementData.Type;			
			DeleteAchievementData(id);
		}
	}

	public void OnFailed(JSONObject json)
	{
		
	}
	#endregion
}
