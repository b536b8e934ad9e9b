// Stand-in for the game's server: the console program that serves the data folder and the v1 API on 127.0.0.1:5000
// (or the prefix given) until it is stopped. Arguments: [prefix] [dataFolder] [stateFile]; the players' state is kept
// in <repository>/.server/state.json unless another file is named.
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
			var state = args.Length > 2 ? args[2] : Path.Combine(FindRepository(), ".server", "state.json");
			using (var server = new Server(data, state))
			{
				server.Start(prefix);
				Console.Out.WriteLine("GameServer on " + prefix + " serving " + data + ", players in " + state);
				Thread.Sleep(Timeout.Infinite);
			}
		}

		/// <summary>src/Assets/Resources of the repository this program runs in.</summary>
		public static string FindData()
		{
			return Path.Combine(FindRepository(), "src", "Assets", "Resources");
		}

		/// <summary>The repository this program runs in (the folder holding src/Assembly-CSharp.csproj); the current folder if none.</summary>
		public static string FindRepository()
		{
			foreach (var start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (File.Exists(Path.Combine(dir.FullName, "src", "Assembly-CSharp.csproj"))) return dir.FullName;
				}
			return Environment.CurrentDirectory;
		}
	}
}
