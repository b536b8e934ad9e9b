/*
 * Gives access to Android Java classes. The plugin class is created once and cached in a static
 * field, while GetCurrentContext builds a new UnityPlayer class handle on each call and reads its
 * static currentActivity.
 */
using UnityEngine;

public class PluginControl
{   
    private const string currentActivityInstance = "currentActivity";
    private const string unityActivityClass = "com.unity3d.player.UnityPlayer";
    private const string ignitePluginString = "com.ignite.igniteplugin.MainActivity";

    public static AndroidJavaClass ignitePlugin = null;

    public static AndroidJavaClass GetIgniteClass() 
    {
        if(ignitePlugin == null) {
            ignitePlugin = new AndroidJavaClass(ignitePluginString);
        }

        return ignitePlugin;
    }

    public static AndroidJavaObject GetCurrentContext()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass(unityActivityClass);
        return unityPlayer.GetStatic<AndroidJavaObject>(currentActivityInstance);
    }
}
