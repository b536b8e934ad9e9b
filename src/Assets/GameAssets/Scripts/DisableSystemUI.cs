using UnityEngine;

/// <summary>
/// Hides Android's navigation and status bars (sticky immersive mode) through the game's Android plugin
/// (PluginControl's com.ignite.igniteplugin.MainActivity), which sets the flags on the current activity's window.
/// </summary>
public static class DisableSystemUI
{
	private const string DisableNavUIMethod = "DisableNavUI";

	public static void DisableNavUI()
	{
		// The plugin exists only on Android; elsewhere this does nothing.
		if (Application.platform != RuntimePlatform.Android)
			return;

		AndroidJavaObject activity = PluginControl.GetCurrentContext();
		// With no activity, there is no window to set the flags on.
		if (activity == null)
			return;

		// The method name must match the plugin's static Java method.
		PluginControl.GetIgniteClass().CallStatic(DisableNavUIMethod, activity);
	}
}
