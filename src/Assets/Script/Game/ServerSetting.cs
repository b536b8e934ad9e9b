/*
 * Keeps server-driven integer settings as observable values, one per SettingType, each starting at
 * 0 when Instantiate runs. Setting parses each JSON key into a SettingType and stores its number
 * truncated to int.
 */
using System.Collections.Generic;

public class ServerSetting : Singleton.Normal<ServerSetting>
{
	public enum SettingType
	{
		XSOLLA,
	}

	public Dictionary<SettingType, ObjectObs<int>> Settings { get; private set; }

	public override void Instantiate()
	{
		base.Instantiate();
		Settings = new Dictionary<SettingType, ObjectObs<int>>();
		foreach (SettingType type in System.Enum.GetValues(typeof(SettingType)))
			Settings[type] = new ObjectObs<int>(0);
	}

	public int GetSetting(SettingType key)
	{
		return Settings[key].Val;
	}

	public void SetSetting(SettingType key, int value)
	{
		Settings[key].Val = value;
	}

	public void Setting(Boomlagoon.JSON.JSONObject settings)
	{
		var iter = settings.GetEnumerator();
		while (iter.MoveNext())
			Settings[iter.Current.Key.Parse<SettingType>()].Val = (int)iter.Current.Value.Number;
	}
}
