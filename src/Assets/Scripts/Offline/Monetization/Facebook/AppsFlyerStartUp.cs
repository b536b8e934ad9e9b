using UnityEngine;
public class AppsFlyerStartUp : MonoBehaviour {
    private void Start() {
        // Without an AppsFlyer key, the whole GameObject is destroyed and no SDK setup runs.
        if (string.IsNullOrEmpty(Config.Instance.AppsFlyerKey)) {
            Destroy(gameObject);
            return;
        }
        // Keeps this object alive across scene loads.
        DontDestroyOnLoad(this);
        AppsFlyer.setAppsFlyerKey(Config.Instance.AppsFlyerKey);
        // Debug mode is on for every server except Live.
        AppsFlyer.setIsDebug(Config.Instance.Server != Config.ServerType.Live);
        AppsFlyer.setAppID(Application.identifier);
        AppsFlyer.loadConversionData("AppsFlyerStartUp");
    }
}
