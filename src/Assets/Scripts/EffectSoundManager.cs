using UnityEngine;

/// <summary>
/// Whether the effect sounds (skills, UI clicks) play. The option dialog toggles Mute and keeps it in PlayerPrefs
/// (ConstantValue.EffectSoundMute, 1 = muted); each scene reads it back when it starts.
/// </summary>
public static class EffectSoundManager
{
	public static bool Mute { get; set; }

	public static void Initialize()
	{
		Mute = PlayerPrefs.GetInt(ConstantValue.EffectSoundMute, 0) == 1;
	}
}
