/*
 * Singleton MonoBehaviour holding the build, server and store choices set in the inspector, the
 * feature flags, and the ad and analytics keys copied from the PluginConfig resource in
 * Instantiate. Instantiate also reads the saved server type from PlayerPrefs and derives
 * buildname, which later properties read, so those properties depend on Instantiate having run.
 * The URL properties combine Build, Server and the language-selected content server. Host and
 * ManifestUrl extend ServerUrl, and BundleUrl extends StorageUrl.
 */
using UnityEngine;
using System;

public class Config : Singleton.MonoBehaviour<Config>
{
    public enum BuildType
    {
        KoreaTalvotor,
        GlobalTalvotor,
        Fennerix,
        DrasaRio,
    }

	public enum ServerType
	{
        Local,
        Develop,
        Test,
        Live,
    }

	public enum StoreType
	{
		One,
		Google,
		AppStore,
	}

	public enum XsollaAdmin
	{
		TestFennerix,
		Fennerix,
	}

	public string GameConfig;
	public string PluginConfig;

	public string server_type;		//현재 언어 설정에 따른 서버타입을 가져오기위함
	public string buildname;		//현재 우리의 빌드 버전을 가져오기 위함

	public BuildType Build;
	public ServerType Server;
	public StoreType Store;
	public XsollaAdmin  xsollaAdmin;

	// version
	public string[] Version;
	/// <summary>
	/// ManifestUrl indexes Version by (int)Store, so Version needs an entry at the selected store's
	/// position.
	/// </summary>
	public int[] BundleVersionCode;
	public string[] BundleIdentifiers;
	
	public bool UnlockAllContent;
	public bool RichStart;
	public bool Xsolla;
	public bool PaymentTestMode;
	public bool SpecialShop;
	public bool Guild = false;
	public bool Talent = false;
	public bool Coupon = false;
	public bool Recommander;

	#region 3rd Party Config
	public string AppsFlyerKey { get; private set; }
	public string UnityAdsID { get; private set; }
	public string AdColonyID { get; private set; }
	public string AdColonyZoneID { get; private set; }
	public string GoogleAdMobADUnit { get; private set; }
	#endregion

	public string CSMailAdress
	{
		get
		{
			// Returns the first contact address for BuildType.Fennerix and BuildType.DrasaRio, and
			// the second address for every other build.
			if (Build == Config.BuildType.Fennerix || Build == Config.BuildType.DrasaRio) {
				return "support@publisher.example";
			}
			return "support@studio.example";
		}
	}

	public string PublicPageURL
	{
		get
		{
			if (Build == Config.BuildType.Fennerix || Build == Config.BuildType.DrasaRio) {
				return "https://social.example/publisher-page/";
			}
			return "https://social.example/studio-page/";
		}
	}

	public string FacebookMeURL
	{
		get
		{
			// Checks the build first, then falls back to the language-selected server. Reading
			// SelectedServerByLanguage here can resolve that server and save it as a side effect.
			if (Build == Config.BuildType.Fennerix) {
				return "https://link.example/publisher-app";
			} else if(Build == Config.BuildType.DrasaRio) {
				return "https://link.example/partner-app";
			}
            else if(SelectedServerByLanguage == TalvotorContentServerType.KOREA)
            {
                return "https://link.example/korea-app";
            }
            else if(SelectedServerByLanguage == TalvotorContentServerType.GLOBAL)
            {
                return "https://social.example/global-page";
            }
            Debug.LogError("페이스북 선택 도중 서버가 제대로 설정되지 않음");
            return string.Empty;
		}
	}

    public enum TalvotorContentServerType
    {
        NONE,
        GLOBAL,
        KOREA,
    };
    /// <summary>
    /// NONE means the server has not been resolved yet. SelectedServerByLanguage fills this field
    /// on its first read.
    /// </summary>
    private TalvotorContentServerType selectedServerByLanguage = TalvotorContentServerType.NONE;
    public readonly string talvotorServerTypeKey = "talvotor_server_type";

    public override void Instantiate ()
	{
		PluginConfig pluginConfig = Resources.Load<PluginConfig>("PluginConfig");
		this.AppsFlyerKey = pluginConfig.AppsFlyerKey;

		// Index 0 is always used here, so each key is the first entry of its array, or an empty
		// string when the array is empty. PluginConfig's own getters instead choose the entry by
		// platform.
		int pluginIndex = 0;
		this.UnityAdsID = pluginIndex < pluginConfig.UnityAdsID.Length ? pluginConfig.UnityAdsID[pluginIndex] : string.Empty;
		this.AdColonyID = pluginIndex < pluginConfig.AdColonyID.Length ? pluginConfig.AdColonyID[pluginIndex] : string.Empty;
		this.AdColonyZoneID = pluginIndex < pluginConfig.AdColonyZoneID.Length ? pluginConfig.AdColonyZoneID[pluginIndex] : string.Empty;
		this.GoogleAdMobADUnit = pluginIndex < pluginConfig.GoogleAdMobADUnit.Length ? pluginConfig.GoogleAdMobADUnit[pluginIndex] : string.Empty;

        // An empty value means no server type has been saved yet. SelectedServerByLanguage then
        // decides one and saves it.
        server_type = PlayerPrefs.GetString(talvotorServerTypeKey, string.Empty);
        
		// Any build other than the three named here, KoreaTalvotor included, gets "default".
		if (Build == Config.BuildType.Fennerix) {
			buildname = "fennerix";
		} else if (Build == Config.BuildType.DrasaRio) {
			buildname = "drasario";
		} else if (Build == Config.BuildType.GlobalTalvotor) {
			buildname = "global";
		} else {
			buildname = "default";
		}
    }

    void Start()
	{
		// 에디터가 아니면 컨텐츠 해방은 항상 허용하지 않음
		if (Application.platform != RuntimePlatform.WindowsEditor)
			UnlockAllContent = false;
	}
	
	/// <summary>
	/// Resolves once and caches the result in the field. A saved value that parses to a member
	/// other than NONE wins. Otherwise a Korean app language gives KOREA and any other language
	/// gives GLOBAL, and that choice is written back to PlayerPrefs. server_type is read only in
	/// Instantiate, so this getter does not reread the saved string.
	/// </summary>
	public TalvotorContentServerType SelectedServerByLanguage
    {
        get
        {
            if(selectedServerByLanguage != TalvotorContentServerType.NONE)
            {
                return selectedServerByLanguage;
            }
            var key = server_type;
            if(string.IsNullOrEmpty(key) == false)
            {
                selectedServerByLanguage = EnumUtility.Parse(key, TalvotorContentServerType.NONE);
                if(selectedServerByLanguage != TalvotorContentServerType.NONE)
                {
                    return selectedServerByLanguage;
                }
            }
            var server = LanguageManager.AppLangaugeFinder == LanguageManager.Language.KOREAN ? TalvotorContentServerType.KOREA : TalvotorContentServerType.GLOBAL;
            selectedServerByLanguage = server;
            PlayerPrefs.SetString(talvotorServerTypeKey, server.ToString());
            PlayerPrefs.Save();

            return selectedServerByLanguage;
        }
    }

    /// <summary>
    /// On Live, the build checks come first, buildname "global" comes next, and only then does the
    /// language-selected server decide. Develop, Test and Local each map to a fixed host.
    /// </summary>
    public string ServerUrl
    {
        get
        {
            if(Server == ServerType.Live)
            {
                if (Build == Config.BuildType.Fennerix || Build == Config.BuildType.DrasaRio)
                {
                    return "http://203.0.113.10/";
                }


                if (buildname == "global")
                {
                    return "https://global.game-server.example/";
                }

                if(SelectedServerByLanguage == TalvotorContentServerType.KOREA)
                {
                    return "https://kr.game-server.example/";
                }
                if(SelectedServerByLanguage == TalvotorContentServerType.GLOBAL)
                {
                    return "https://global.game-server.example/";
                }
                Debug.LogError("server type missed");
                return string.Empty;
            }
            else if (Server == ServerType.Develop)
            {
                return "http://dev.game-server.example/";
            }
            else if (Server == ServerType.Test)
            {
                return "http://test.game-server.example/";
            }
            else if (Server == ServerType.Local)
            {
                return "http://127.0.0.1:5000/";
            }
            return null;
        }
    }
	
	public string Host
	{
		get
		{
            return ServerUrl + "v1/";
		}
	}

	public string ManifestUrl 
	{
		get
		{
            // Store becomes a lowercase query value such as "google" and also selects the matching
            // Version entry. ServerUrl is joined into the format string itself.
            return string.Format(ServerUrl + "bundle?store={0}&version={1}&build={2}"
                                , Store.ToString().ToLower()
                                , Version[(int)Store]
                                , buildname);
        }
	}

	public string StorageUrl
	{
		get
		{
			// The checks run in this order: the Korea build on Live or Test and the Global build
			// on Live share one CDN, the Korea build on Develop has a dev CDN, and the remaining
			// two builds on Live have their own. Local reuses ServerUrl, and every other case
			// returns null.
			if(Build == Config.BuildType.KoreaTalvotor)
			{
				if(Server == Config.ServerType.Live || Server == Config.ServerType.Test)
				{
					return "https://cdn.game-storage.example/";
				}
			}
			if(Build == Config.BuildType.GlobalTalvotor && Server == Config.ServerType.Live)
			{
				return "https://cdn.game-storage.example/";
			}
			if(Build == Config.BuildType.KoreaTalvotor && Server == Config.ServerType.Develop)
			{
				return "https://dev-cdn.game-storage.example/";
			}
			if(Build == Config.BuildType.Fennerix || Build == Config.BuildType.DrasaRio)
			{
				if(Server == Config.ServerType.Live)
				{
					return "http://publisher-cdn.example/";
				}
			}
			if(Server == Config.ServerType.Local)
				return ServerUrl;

			return null;
		}
	}

	public string BundleUrl
	{
		get
		{
			// String concatenation treats a null StorageUrl as empty, so in that case the result
			// starts with the bundle name.
			return StorageUrl + BundleManager.BundleName + "/Android/";
		}
	}
}
