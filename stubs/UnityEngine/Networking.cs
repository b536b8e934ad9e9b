// Stand-in for the Unity engine: WWW over real HTTP (polled through isDone), the bundle cache, and AssetBundle read
// from the downloaded bytes as a zip whose entries are the bundle's assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient Http = new HttpClient();

		readonly Task _task;
		byte[] _bytes = new byte[0];
		string _error;
		AssetBundle _assetBundle;
		readonly string _cacheFile;

		readonly string _url;

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			_task = Send(url, postData, headers);
			// a request made as the player quits (the quit's upload) reaches the server before the process may end
			if (Engine.QuitRequested) _task.Wait(TimeSpan.FromSeconds(10));
		}

		/// <summary>The cached file's bytes, or a download that is kept in that file.</summary>
		WWW(string url, string cacheFile)
		{
			_url = url;
			if (File.Exists(cacheFile))
			{
				_bytes = File.ReadAllBytes(cacheFile);
				_task = Task.CompletedTask;
				return;
			}
			_cacheFile = cacheFile;
			_task = Send(url, null, null);
		}

		/// <summary>Gives the cached copy of this url and hash, or downloads it and keeps it in the cache.</summary>
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, Caching.FileFor(url, hash)); }

		static int _inFlight;

		/// <summary>Requests still waiting for their reply.</summary>
		internal static bool Busy { get { return Volatile.Read(ref _inFlight) > 0; } }

		async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
		{
			Interlocked.Increment(ref _inFlight);
			try
			{
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
				string contentType = "application/x-www-form-urlencoded";
				if (headers != null)
					foreach (var h in headers)
					{
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
						else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using (var response = await Http.SendAsync(request).ConfigureAwait(false))
				{
					var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					_bytes = body;
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
					else if (_cacheFile != null)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
						File.WriteAllBytes(_cacheFile, body);
					}
				}
			}
			catch (Exception e)
			{
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				Interlocked.Decrement(ref _inFlight);
			}
		}

		public bool isDone { get { return _task.IsCompleted; } }

		public override bool keepWaiting { get { return !isDone; } }

		/// <summary>
		/// Only 0 or 1 here; Unity's WWW reports fractional progress while the download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }

		public string error { get { return isDone ? _error : null; } }

		public string text { get { return isDone ? TextAsset.Decode(_bytes) : ""; } }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D();
				t.LoadImage(isDone ? _bytes : null);
				return t;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_assetBundle == null && isDone && _error == null) _assetBundle = AssetBundle.FromZip(_url.Split('/').Last(), _bytes);
				return _assetBundle;
			}
		}

		/// <summary>
		/// Does nothing here; Unity's Dispose aborts a request still in progress and frees its
		/// data.
		/// </summary>
		public void Dispose() { }
	}

	public struct Hash128
	{
		readonly string _hex;

		Hash128(string hex) { _hex = hex; }

		internal static Hash128 Parse(string hashString) { return new Hash128((hashString ?? "").ToLowerInvariant()); }

		public override string ToString() { return _hex ?? new string('0', 32); }
	}

	/// <summary>The bundle cache: one file a url and hash, under the persistent data folder.</summary>
	public static class Caching
	{
		internal static string FileFor(string url, Hash128 hash)
		{
			return Path.Combine(Engine.PersistentDataPath, "Caching", Engine.Hash(url) + "_" + hash);
		}

		public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(FileFor(url, hash)); }
	}

	public class AssetBundleRequest : AsyncOperation { }

	/// <summary>The manifest: the entry "assetbundlemanifest" of the bundle named after the folder, one line a bundle:
	/// its name, its hash and, after them, the bundles it depends on, comma-separated.</summary>
	public sealed class AssetBundleManifest : Object
	{
		readonly Dictionary<string, Hash128> _hashes = new Dictionary<string, Hash128>();
		readonly Dictionary<string, string[]> _dependencies = new Dictionary<string, string[]>();

		internal static AssetBundleManifest Parse(string text)
		{
			var m = new AssetBundleManifest { name = "AssetBundleManifest" };
			foreach (var line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
			{
				var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				m._hashes[parts[0]] = Hash128.Parse(parts.Length > 1 ? parts[1] : "");
				m._dependencies[parts[0]] = parts.Length > 2 ? parts[2].Split(',') : new string[0];
			}
			return m;
		}

		public string[] GetAllAssetBundles() { return _hashes.Keys.ToArray(); }

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Hash128 h;
			return _hashes.TryGetValue(assetBundleName, out h) ? h : default(Hash128);
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			string[] d;
			return _dependencies.TryGetValue(assetBundleName, out d) ? d : new string[0];
		}
	}

	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>();
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		internal static AssetBundle FromZip(string name, byte[] data)
		{
			var bundle = new AssetBundle { name = name };
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (var entry in zip.Entries.Where(e => e.Name.Length > 0))
						using (var s = entry.Open())
						{
							var ms = new MemoryStream();
							s.CopyTo(ms);
							bundle._entries[entry.FullName.ToLowerInvariant()] = ms.ToArray();
						}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("The AssetBundle '" + name + "' can't be loaded: it is not a bundle");
				return null;
			}
			return bundle;
		}

		public string[] GetAllAssetNames() { return _entries.Keys.ToArray(); }

		string Find(string name)
		{
			var n = name.ToLowerInvariant();
			if (_entries.ContainsKey(n)) return n;
			return _entries.Keys.FirstOrDefault(k => Path.GetFileNameWithoutExtension(k) == n || Path.GetFileName(k) == n);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			var key = Find(name);
			return key == null ? null : Load(key, typeof(T)) as T;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return _entries.Keys.Select(k => Load(k, typeof(T)) as T).Where(a => a != null).ToArray();
		}

		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
		{
			// Loads nothing; Unity's request loads the assets and gives them through allAssets,
			// but this one is only marked done.
			return new AssetBundleRequest { isDone = true };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var o in _loaded.Values) o._destroyed = true;
			_loaded.Clear();
		}

		Object Load(string key, Type type)
		{
			var cacheKey = type.FullName + ":" + key;
			Object asset;
			if (_loaded.TryGetValue(cacheKey, out asset)) return asset;
			asset = Make(key, type);
			if (asset != null) _loaded[cacheKey] = asset;
			return asset;
		}

		Object Make(string key, Type type)
		{
			var bytes = _entries[key];
			var name = Path.GetFileNameWithoutExtension(key);
			var ext = Path.GetExtension(key);
			if (type == typeof(AssetBundleManifest) || name == "assetbundlemanifest")
				return type.IsAssignableFrom(typeof(AssetBundleManifest)) ? AssetBundleManifest.Parse(System.Text.Encoding.UTF8.GetString(bytes)) : null;
			bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
			bool texture = type == typeof(Texture2D) || type == typeof(Texture);
			if (image && (texture || type == typeof(Sprite) || type == typeof(Object)))
			{
				var t = new Texture2D { name = name };
				t.LoadImage(bytes);
				return texture ? t : (Object)Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			}
			if (ext == ".prefab" && (type == typeof(GameObject) || type == typeof(Object))) return Resources.BlankPrefab(name);
			if (ext == ".prefab" && typeof(Component).IsAssignableFrom(type)) return Resources.BlankPrefab(name).FindOrAdd(type);
			if (type == typeof(TextAsset) || type == typeof(Object) && !image && ext != ".prefab") return TextAsset.FromBytes(name, bytes);
			if (!typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			return Resources.BlankAsset(type, name);
		}
	}
}
