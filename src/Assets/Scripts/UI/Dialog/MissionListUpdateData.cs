/// <summary>A daily or weekly mission row of DialogControllerAchievement.</summary>
public class MissionListUpdateData
{
	/// <summary>The mission's id in the mission table.</summary>
	public int metaDataId;

	/// <summary>The player's count towards the mission's goal (PlayerData.Missions).</summary>
	public int value;
}
