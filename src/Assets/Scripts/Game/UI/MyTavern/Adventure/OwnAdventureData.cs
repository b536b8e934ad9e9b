using System;

/// <summary>
/// One of the player's adventures (the sign-in's adventure list). The ones in the adventure tab's slots are excutable;
/// an excuted one has heroes out on it since AdventureStartTime, for its table's RunDuration.
/// </summary>
public class OwnAdventureData
{
	// executionCount and successRate (here and in SetStart) are what the callers pass; nothing reads them, so they are not kept
	public OwnAdventureData(int id, int metadataId, CSVData.AdventureData tableData, bool visible, bool isStart, string startDate, int[] heroes, int executionCount, float successRate)
	{
		AdventureID = id;
		SetMetadata(metadataId, tableData);
		IsExcutable = visible;
		IsExcuted = isStart;
		AdventureStartTime = ServerTime.ConvertLocalTime(startDate);
		DispatchedHeroIDList = heroes;
	}

	public int AdventureID { get; private set; }

	public int AdventureMetadataID { get; private set; }

	public CSVData.AdventureData TableData { get; private set; }

	/// <summary>In one of the adventure tab's slots.</summary>
	public bool IsExcutable { get; private set; }

	/// <summary>Heroes are out on it.</summary>
	public bool IsExcuted { get; private set; }

	public DateTime AdventureStartTime { get; private set; }

	/// <summary>The ids of the heroes out on it; null when none is.</summary>
	public int[] DispatchedHeroIDList { get; private set; }

	/// <summary>The heroes set out on it now.</summary>
	public void SetStart(int[] heroes, float successRate)
	{
		IsExcuted = true;
		AdventureStartTime = ServerTime.Now;
		DispatchedHeroIDList = heroes;
	}

	/// <summary>It was finished at once (adventures/immediate-finish): its run is over now, its reward waits.</summary>
	public void SetEndNow()
	{
		AdventureStartTime = ServerTime.Now.AddMinutes(-TableData.RunDuration);
	}

	/// <summary>Its reward was taken: the heroes are back and it leaves its slot.</summary>
	public void SetFinish()
	{
		IsExcuted = false;
		IsExcutable = false;
		DispatchedHeroIDList = null;
	}

	/// <summary>It takes a slot of the adventure tab.</summary>
	public void SetExcutable()
	{
		IsExcutable = true;
	}

	/// <summary>The adventure (table row) it is.</summary>
	public void SetMetadata(int metadataId, CSVData.AdventureData tableData)
	{
		AdventureMetadataID = metadataId;
		TableData = tableData;
	}
}
