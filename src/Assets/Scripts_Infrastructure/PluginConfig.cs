/*
 * ScriptableObject asset of third-party SDK keys. Each per-platform key array is indexed by
 * platform: Android at 0, iPhone at 1 and every other platform at 2.
 */
using UnityEngine;

public class PluginConfig : ScriptableObject
{
	public string OneSignalAppID;

	public string AppsFlyerKey;

	public string FacebookAppID;

	public string[] UnityAdsID;

	public string[] AdColonyID;

	public string[] AdColonyZoneID;

	public string[] GoogleAdMobADUnit;

	public string[] TapjoySDKKey;

	public string TapjoyAndroidPushKey;
	
	#region Custom Methods
	int GetPlatformIndex (RuntimePlatform platform)
	{
		switch (platform)
		{
		case RuntimePlatform.Android:
			return 0;
		case RuntimePlatform.IPhonePlayer:
			return 1;
		default:
			return 2;
		}
	}
	
	/// <summary>
	/// Each getter returns null when the array is too short for the platform's index, for example a
	/// two-entry array on a desktop platform, which uses index 2.
	/// </summary>
	public string GetUnityAdsID (RuntimePlatform platform)
	{
		int index = GetPlatformIndex (platform);
		if (index < this.UnityAdsID.Length)
			return this.UnityAdsID [index];
		return null;
	}
	
	public string GetAdColonyID (RuntimePlatform platform)
	{
		int index = GetPlatformIndex (platform);
		if (index < this.AdColonyID.Length)
			return this.AdColonyID [index];
		return null;
	}
	
	public string GetAdColonyZoneID (RuntimePlatform platform)
	{
		int index = GetPlatformIndex (platform);
		if (index < this.AdColonyZoneID.Length)
			return this.AdColonyZoneID [index];
		return null;
	}
	
	public string GetGoogleAdMobADUnit (RuntimePlatform platform)
	{
		int index = GetPlatformIndex (platform);
		if (index < this.GoogleAdMobADUnit.Length)
			return this.GoogleAdMobADUnit [index];
		return null;
	}
	
	public string GetTapjoySDKKey (RuntimePlatform platform)
	{
		int index = GetPlatformIndex (platform);
		if (index < this.TapjoySDKKey.Length)
			return this.TapjoySDKKey [index];
		return null;
	}
	#endregion
}
