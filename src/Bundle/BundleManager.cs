/*
 * Fetches a bundle code from the server, downloads the asset bundle manifest, and sorts every
 * listed bundle and its dependencies into either a download list or a cache list. It then loads
 * one list one bundle at a time and keeps each loaded bundle keyed by type and name for asset
 * lookups. Instantiate must run first to create the dictionaries and lists. GetBundleCode must
 * finish before StartDownload or StartCache, because the manifest it loads supplies the lists and
 * hashes. Progress is read through AllLoadCount and LoadedCount, and OnDestroy unloads every
 * bundle still held.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Boomlagoon.JSON;

public class BundleManager : Singleton.MonoBehaviour<BundleManager>
{
	/// <summary>
	/// The part of a bundle name before its first slash is parsed into this enum to choose the
	/// dictionary that the bundle is stored under.
	/// </summary>
	public enum BundleType
	{
		characters = 0,
		csvs,
		images,
		prefabs,
		audio,
		num,
	}

	public static readonly string BundleName = "AssetBundles";

	private const string ManifestName = "assetbundlemanifest";

	private enum LOAD_TYPE
	{
		DOWNLOAD = 0,
		CACHE,
		NUM,
	}

	/// <summary>
	/// Maps a type, then the text after the first slash of the bundle name, to the loaded bundle;
	/// the name is an empty string when there is no slash.
	/// </summary>
	private Dictionary<BundleType, Dictionary<string, AssetBundle>> _assetBundles = new Dictionary<BundleType, Dictionary<string, AssetBundle>>();

	public string BundleCode
	{
		get;
		private set;
	}

	private AssetBundleManifest _manifest;

	private LOAD_TYPE _currentLoadType;
	/// <summary>
	/// Indexed by LOAD_TYPE, each list holds the names still to load in dependency-first order, and
	/// OnLoadBundle removes the head after each one.
	/// </summary>
	private List<string>[] _loadBundleNames;
	/// <summary>
	/// Totals are recorded when the lists are built, so LoadedCount can subtract the remaining
	/// count; for example, a total of 10 with 3 left gives 7.
	/// </summary>
	private int[] _allLoadCount;
	private Action _completeCallback;
	private Action<bool> _loadedCallback;

	public int AllLoadCount
	{
		get
		{
			return _allLoadCount[(int)_currentLoadType];
		}
	}
	public int LoadedCount
	{
		get
		{
			return AllLoadCount - _loadBundleNames[(int)_currentLoadType].Count;
		}
	}

	public override void Instantiate()
	{
		var count = EnumUtility.GetElementCount<BundleType>();

		for (int i = 0; i < count; i++) {
			_assetBundles[(BundleType)i] = new Dictionary<string, AssetBundle> ();
		}

		_loadBundleNames = new List<string>[(int)LOAD_TYPE.NUM];
		for (int i = 0; i < _loadBundleNames.Length; i++) {
			_loadBundleNames [i] = new List<string> ();
		}
		_allLoadCount = new int[(int)LOAD_TYPE.NUM];
	}

	public void GetBundleCode(Action completeCallback)
	{
		_completeCallback = completeCallback;

		BundleHTTPHandler.Instance.GetBundleCode(OnSuccessGetBundleCode);
	}

	void OnSuccessGetBundleCode(WWW www)
	{
		var json = JSONObject.Parse(www.text);

		bool success = json.GetBoolean("success");

		if(success)
		{
			BundleCode = json.GetString("code");

			// manifestをロード
			BundleHTTPHandler.Instance.DownloadManifest(OnDownloadManifestRes);
		}
		else
		{
			string message;
			if (json.ContainsKey("custom_msg")) {
				message = json.GetString("custom_msg");
			} else {
				// Without a custom message, the numeric error code selects a message template, and
				// the server's version string, or an empty string, fills its placeholder.
				int resultCode = (int)json.GetNumber("message");
				string version = json.ContainsKey("version") ? json.GetString("version") : string.Empty;
				message = string.Format(errorCode.ErrorMessage((errorCode.Code)resultCode), version);
			}

			// Pressing OK opens the store URL and quits only when the response carries market_url;
			// otherwise the dialog just closes.
			Action okFunc = () => {
				//取れた時だけ
				if(json.ContainsKey("market_url"))
				{
					Debug.Log(json.GetString("market_url"));
					Application.OpenURL(json.GetString("market_url"));

					Application.Quit();
				}
				return;
			};
			
			DialogDataAlert dialogData = new DialogDataAlert(string.Empty, message, okFunc);
			
			Singleton.Normal<DialogManager>.Instance.PushFirst(dialogData);
		}
	}

	#region マニフェストダウンロード

	void OnDownloadManifestRes(WWW www)
	{
		// DLしたbundleからマニフェストをロードしています
		_manifest = www.assetBundle.LoadAsset<AssetBundleManifest>(ManifestName);

		// Passing false frees the bundle itself but keeps the manifest object just loaded from it
		// alive.
		www.assetBundle.Unload(false);

		
		// DLリストを作る
		MakeLoadList(_manifest.GetAllAssetBundles());

		// Totals are fixed here, and later loads only shrink the lists.
		for (LOAD_TYPE i = LOAD_TYPE.DOWNLOAD; i < LOAD_TYPE.NUM; i++) {
			_allLoadCount [(int)i] = _loadBundleNames [(int)i].Count;
		}

		_currentLoadType = LOAD_TYPE.DOWNLOAD;

		// 終了
		if (_completeCallback != null) {
			// The callback is cleared so it fires once per GetBundleCode call.
			_completeCallback ();
			_completeCallback = null;
		}
	}


	// マニフェストに更新がある場合リストを作る
	void MakeLoadList(string[] bundleNames, LOAD_TYPE loadType = LOAD_TYPE.CACHE)
	{
		// Dependencies are handled recursively before the name itself, so each list has
		// dependencies ahead of the bundles that need them.
		for (int n = 0; n < bundleNames.Length; n++) {
			if (loadType == LOAD_TYPE.CACHE) {
				// loadType is re-evaluated only while it is CACHE: a bundle counts as cached when
				// its URL and manifest hash are. Once DOWNLOAD is reached, it carries to the
				// following names in this loop and to their dependencies.
				loadType = Caching.IsVersionCached (Config.Instance.BundleUrl + bundleNames [n], _manifest.GetAssetBundleHash (bundleNames [n])) ? LOAD_TYPE.CACHE : LOAD_TYPE.DOWNLOAD;
			}
			// 依存関係を解決する
			MakeLoadList (_manifest.GetAllDependencies (bundleNames [n]), loadType);

			// 重複していなければ追加
			var findIndex = Array.FindIndex (_loadBundleNames, (List<string> b) => {
				return b.IndexOf (bundleNames [n]) != -1;
			});
			// A name already in either list is skipped, so shared dependencies are queued once.
			if (findIndex == -1) {
				_loadBundleNames [(int)loadType].Add (bundleNames [n]);
			}
		}
	}

	#endregion マニフェストダウンロード

	public void StartDownload(Action<bool> loadedCallback)
	{
		_loadedCallback = loadedCallback;

		_currentLoadType = LOAD_TYPE.DOWNLOAD;

		LoadOrCache ();
	}

	public void StartCache(Action<bool> loadedCallback)
	{
		_loadedCallback = loadedCallback;

		_currentLoadType = LOAD_TYPE.CACHE;

		LoadOrCache ();
	}

	private void LoadOrCache()
	{
		// An empty list ends the phase, and the callback receives true.
		if (_loadBundleNames [(int)_currentLoadType].Count == 0) {
			if (_loadedCallback != null) {
				// The method name is saved so that, if the callback started another phase with a
				// different method as callback, that new callback is kept; if the same method is
				// still set, it is cleared.
				var reqObj = _loadedCallback.Method.Name;
				_loadedCallback (true); 

				// 次へ
				// 画像がまだ残っていたら
				if(reqObj == _loadedCallback.Method.Name)
				{
					_loadedCallback = null;
				}

			}
			return;
		}

		// 進捗更新
		if (_loadedCallback != null) {
			// Passing false reports progress before each bundle request, which uses the head name
			// and its manifest hash.
			_loadedCallback (false); 
		}

		// バンドルファイルのインストール
		BundleHTTPHandler.Instance.CacheOrDownloadBundle(_loadBundleNames[(int)_currentLoadType][0], _manifest.GetAssetBundleHash(_loadBundleNames[(int)_currentLoadType][0]), OnLoadBundle);
	}

	void OnLoadBundle(WWW www)
	{
		var bundleName = _loadBundleNames [(int)_currentLoadType] [0];

		// The name is split at the first slash: "images/title" gives type images and key title,
		// while "csvs" gives type csvs and an empty key, the key GetResource checks first when no
		// bundle name is given.
		int findIndex = bundleName.IndexOf ('/');

		string bundleType, key;
		if (findIndex == -1) {
			bundleType = bundleName;
			key = string.Empty;
		}
		else {
			bundleType = bundleName.Substring (0, findIndex);
			key = bundleName.Substring (findIndex+1);
		}

		// If the prefix is not a BundleType, or Unload removed that type's dictionary, the
		// exception is swallowed and the bundle isn't kept, but loading still moves on.
		try
		{
			BundleType bundleTable = EnumUtility.Parse<BundleType>(bundleType);
						
			// 取得したバンドルを持つ
			_assetBundles[bundleTable][key] = www.assetBundle;
		}
		catch
		{
		}
		
		// バンドル一つを読み込み終わった時点でリスト先頭を破棄
		_loadBundleNames[(int)_currentLoadType].RemoveAt(0);

		// Requests the next bundle; the chain ends through the empty-list branch of LoadOrCache.
		LoadOrCache ();
	}

	#region ゲームで使いやすいようにしたロード系処理


	// フルパス渡すか
	public T GetResourceByPath<T>(BundleType bundleType, string path, bool unload = false) where T : UnityEngine.Object
	{
		// An empty bundle name makes GetResource derive the bundle from the path.
		return GetResource<T> (bundleType, string.Empty, path, unload);
	}

	/// <summary>
	/// Asset names are matched by substring against fullpath, so the first asset whose name
	/// contains it wins. Returns null when the type has been unloaded or nothing matches.
	/// </summary>
	public T GetResource<T>(BundleType bundleType, string bundleName, string paraPath = "", bool unload = false) where T : UnityEngine.Object
    {
		if (!_assetBundles.ContainsKey (bundleType)) {
			return null;
		}
		string path = paraPath;
        string fullpath = paraPath.ToLower();

		// ここで整形する
		switch(bundleType)
		{
		// For example, prefabs "UI/Button" becomes "/ui/button.prefab"; audio keeps its case and
		// gets "audio/" in front; other types only get a leading slash.
		case BundleType.prefabs:
			fullpath = "/" + fullpath + ".prefab";
			break;
		case BundleType.audio:
			var convPath = fullpath = "audio/" + paraPath;
			path = convPath;
			break;
		default:
			fullpath = "/" + fullpath;
			break;
		}
		

		// そのタイプに名前がない時は自動で振り分ける
		if (string.IsNullOrEmpty (bundleName)) {
			// 一つしかないなら自動で取る
			if(_assetBundles[bundleType].ContainsKey(string.Empty))
			{
				
				var assets = new List<string>(_assetBundles[bundleType][string.Empty].GetAllAssetNames());
				var findIndex = assets.FindIndex (p => {
					return p.Contains(fullpath);
				});

				if(findIndex == -1)
				{
					// 見つからずに返る
					return null;
				}

				// ロード
				return _assetBundles [bundleType] [string.Empty].LoadAsset<T>(assets[findIndex]);
			}
			// The bundle name comes from the path: the whole path for audio, and the first segment
			// otherwise, so "title/logo" gives bundle "title".
			if (bundleType == BundleType.audio) {
				bundleName = paraPath;
			} else {
				string[] pathSplit = paraPath.Split ('/');
				bundleName = pathSplit [0];

			}
		}

		// タイプ内に存在するか
		if (_assetBundles[bundleType].ContainsKey(bundleName))
		{
			// A bundle with a single asset returns that asset without checking the path.
			var assets = new List<string>(_assetBundles[bundleType][bundleName].GetAllAssetNames());

			// スプライト付き
			if(assets.Count == 1)
			{
				// スプライト
				return _assetBundles [bundleType] [bundleName].LoadAsset<T>(assets[0]);
			}


			var findIndex = assets.FindIndex (p => {
				return p.Contains(fullpath);
			});

			if(findIndex == -1)
			{
				// 見つからずに返る
				return null;
			}

			// ロード
			return _assetBundles [bundleType] [bundleName].LoadAsset<T>(assets[findIndex]);
		}
		else
		{
			// 見つかったアセットを返す
			foreach(var bundle in _assetBundles)
			{
				// When the named bundle isn't loaded, every bundle of every type is searched and
				// the first match is returned.
				foreach(var b in bundle.Value)
				{
					var assets = new List<string>(b.Value.GetAllAssetNames());
					var findIndex = assets.FindIndex (p => {
						return p.Contains(fullpath);
					});
					if(findIndex != -1)
					{
						return b.Value.LoadAsset<T> (assets [findIndex]);
					}

				}
			}

		}

		// なければnullで返る
		return null;
	}


	
	public List<T> LoadAll<T>(BundleType bundleType, string bundleName) where T : UnityEngine.Object
	{
		var result = new List<T>();
		if (_assetBundles.ContainsKey(bundleType) && _assetBundles[bundleType].ContainsKey(bundleName))
		{
			result.AddRange(_assetBundles[bundleType][bundleName].LoadAllAssets<T>());
		}

		// The bundle is unloaded whether or not it was found, and Unload(false) leaves the
		// returned assets usable.
		Unload(bundleType, bundleName);

		return result;
	}

	public AssetBundleRequest LoadAllAsync<T>(BundleType bundleType, string bundleName) where T : UnityEngine.Object
	{
		if (_assetBundles.ContainsKey(bundleType) && _assetBundles[bundleType].ContainsKey(bundleName))
		{
			// Returns null when the bundle isn't loaded; the bundle stays loaded.
			return _assetBundles[bundleType][bundleName].LoadAllAssetsAsync<T>();
		}

		return null;
	}

	private string GetBundleRootPath(BundleType bundleType, string bundleName)
	{
		string path = bundleType.ToString ();
		if (!string.IsNullOrEmpty (bundleName)) {
			path = path + "/" + bundleName;
		}
		return path;
	}


	#endregion ゲームで使いやすいようにしたロード系処理

	public void Unload(BundleType bundleType, string bundleName)
	{
        if (_assetBundles.ContainsKey(bundleType))
        {
            if (_assetBundles[bundleType].ContainsKey(bundleName))
            {
                _assetBundles[bundleType][bundleName].Unload(false);

                _assetBundles[bundleType].Remove(bundleName);
            }

            // Removing an empty type means GetResource returns null for that type from then on.
            if (_assetBundles[bundleType].Count == 0)
            {
                _assetBundles.Remove(bundleType);
            }
        }
	}

	public void ClearBundle(BundleType bundleType)
	{
        // Throws if the type has no entry; null bundles are skipped.
        foreach (var pair in _assetBundles[bundleType])
        {
            if (pair.Value != null) pair.Value.Unload(false);
        }

		_assetBundles.Remove(bundleType);
	}

    void ClearAll()
    {
        // Keys are copied because ClearBundle removes entries from _assetBundles while the loop
        // runs.
        var bundleTypeList = new List<BundleType>(_assetBundles.Keys);

        for (int i = 0; i < bundleTypeList.Count; i++)
        {
            ClearBundle(bundleTypeList[i]);
        }
        
        _assetBundles.Clear();
    }

    void OnDestroy()
    {
        ClearAll();
    }
}
