// Stand-in for the game's CDN: the data folder served as asset bundles. Each file of a bundle folder (csvs, images,
// prefabs, audio, characters) is a bundle of its own, named "<folder>/<file name without extension>", a zip whose one
// entry is the asset; the manifest bundle lists every bundle with its hash. The bundle code is the hash of all of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	public sealed class Bundles
	{
		public const string Folder = "AssetBundles/Android/";

		/// <summary>The client version the server knows, for every store.</summary>
		public string ClientVersion { get; set; } = "1.0.0";

		static readonly string[] Types = { "characters", "csvs", "images", "prefabs", "audio" };

		readonly string _dataFolder;

		public Bundles(string dataFolder) { _dataFolder = dataFolder; }

		/// <summary>Bundle name -> the file it holds, in name order.</summary>
		SortedDictionary<string, string> Files()
		{
			var files = new SortedDictionary<string, string>(StringComparer.Ordinal);
			foreach (var type in Types)
			{
				var dir = Path.Combine(_dataFolder, type);
				if (!Directory.Exists(dir)) continue;
				foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")))
				{
					var relative = Path.GetRelativePath(dir, file).Replace('\\', '/');
					files[type + "/" + relative.Substring(0, relative.Length - Path.GetExtension(relative).Length).ToLowerInvariant()] = file;
				}
			}
			return files;
		}

		static string Hash(byte[] data)
		{
			using (var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
		}

		string Code(SortedDictionary<string, string> files)
		{
			var all = string.Join("\n", files.Select(f => f.Key + " " + Hash(File.ReadAllBytes(f.Value))));
			return Hash(Encoding.UTF8.GetBytes(all)).Substring(0, 8);
		}

		/// <summary>bundle?store=&amp;version=&amp;build=: the bundle code for a known version.</summary>
		public Server.Response Check(Dictionary<string, string> query)
		{
			string version;
			query.TryGetValue("version", out version);
			if (version == ClientVersion)
				return Server.Response.Json(JsonSerializer.Serialize(new Dictionary<string, object> { { "success", true }, { "code", Code(Files()) } }));
			return Server.Response.Json(JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "success", false }, { "message", 2 }, { "version", ClientVersion }, { "market_url", "market://details?id=com.ignite.talvotor" }
			}));
		}

		/// <summary>AssetBundles/Android/&lt;code&gt;/AssetBundles is the manifest; AssetBundles/Android/&lt;code&gt;/&lt;name&gt; a bundle.</summary>
		public Server.Response Serve(string path)
		{
			var slash = path.IndexOf('/');
			if (slash < 0) return Server.Response.NotFound;
			var name = path.Substring(slash + 1);
			var files = Files();
			if (name == "AssetBundles")
			{
				var lines = files.Select(f => f.Key + " " + Hash(Zip(f.Key, f.Value)));
				return Server.Response.Bytes(Zip("assetbundlemanifest", Encoding.UTF8.GetBytes(string.Join("\n", lines))));
			}
			string file;
			return files.TryGetValue(name, out file) ? Server.Response.Bytes(Zip(name, file)) : Server.Response.NotFound;
		}

		static byte[] Zip(string bundle, string file)
		{
			return Zip("assets/bundles/" + bundle.Substring(0, bundle.IndexOf('/') + 1) + Path.GetFileName(file).ToLowerInvariant(), File.ReadAllBytes(file));
		}

		static byte[] Zip(string entryName, byte[] content)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				var entry = zip.CreateEntry(entryName);
				entry.LastWriteTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
				using (var s = entry.Open()) s.Write(content, 0, content.Length);
			}
			return ms.ToArray();
		}
	}
}
