// Stand-in for the game's server: the console program that serves the data folder and the v1 API on 127.0.0.1:5000
// (or the prefix given) until it is stopped.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5000/";
			var data = args.Length > 1 ? args[1] : FindData();
			using (var server = new Server(data))
			{
				server.Start(prefix);
				Console.Out.WriteLine("GameServer on " + prefix + " serving " + data);
				Thread.Sleep(Timeout.Infinite);
			}
		}

		/// <summary>src/Assets/Resources of the repository this program runs in.</summary>
		public static string FindData()
		{
			foreach (var start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					var data = Path.Combine(dir.FullName, "src", "Assets", "Resources");
					if (File.Exists(Path.Combine(dir.FullName, "src", "Assembly-CSharp.csproj"))) return data;
				}
			return Path.Combine("src", "Assets", "Resources");
		}
	}
}
