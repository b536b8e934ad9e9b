/*
 * ScriptableObject asset holding the package name, a Google Play resources file name, an Android
 * key and an Apple ID.
 */
using UnityEngine;

public class GameConfig : ScriptableObject
{
    public string PackageName;
    public string GooglePlayResourcesFileName;
    public string AndroidBase64Key;
    public string AppleID;
}
