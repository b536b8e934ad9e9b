// Stand-in for the game's server and its CDN: a game's server is not rebuilt here. This plain stand-in lets the
// client's code run: an HttpListener (on 127.0.0.1:5000 for the Player) that answers the bundle check, serves the
// game's data folder as asset bundles, and answers the v1/... calls the client makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		/// <summary>What a request asks: its method, path (without the leading '/'), query, body and headers.</summary>
		public sealed class Request
		{
			public string Method;
			public string Path;
			public Dictionary<string, string> Query = new Dictionary<string, string>();
			public string Body = "";
			public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			/// <summary>The path's segments that its handler's route leaves open ({} in the route), in order.</summary>
			public List<string> Args = new List<string>();
		}

		/// <summary>What the server answers: a status, a content type and the bytes.</summary>
		public sealed class Response
		{
			public int Status = 200;
			public string ContentType = "application/json";
			public byte[] Body = new byte[0];

			public static Response Json(string json) { return new Response { Body = Encoding.UTF8.GetBytes(json) }; }

			public static Response Bytes(byte[] body) { return new Response { ContentType = "application/octet-stream", Body = body }; }

			public static readonly Response NotFound = new Response { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found") };
		}

		public const string ApiFolder = "v1/";

		readonly HttpListener _listener = new HttpListener();
		readonly Bundles _bundles;
		readonly string _dataFolder;
		Api _api;
		Thread _thread;

		/// <param name="dataFolder">The game's data folder (src/Assets/Resources): its bundle folders are served as bundles,
		/// and the server reads the data tables of its csvs folder.</param>
		/// <param name="stateFile">The JSON file that keeps the players' state across runs; null keeps it in memory only.</param>
		public Server(string dataFolder, string stateFile)
		{
			_dataFolder = dataFolder;
			_bundles = new Bundles(dataFolder);
			Players = new Players(stateFile);
		}

		/// <summary>The bundles served, and the client version they are for.</summary>
		public Bundles Bundles { get { return _bundles; } }

		/// <summary>The players' state (tests look into it).</summary>
		public Players Players { get; private set; }

		/// <summary>Starts answering at the prefix, e.g. "http://127.0.0.1:5000/".</summary>
		public void Start(string prefix)
		{
			_listener.Prefixes.Add(prefix);
			_listener.Start();
			_thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
			_thread.Start();
		}

		public void Dispose()
		{
			if (_listener.IsListening) _listener.Stop();
			_listener.Close();
		}

		void Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			Response response;
			try
			{
				var request = new Request { Method = context.Request.HttpMethod, Path = context.Request.Url.AbsolutePath.TrimStart('/') };
				foreach (string key in context.Request.QueryString) if (key != null) request.Query[key] = context.Request.QueryString[key];
				foreach (string key in context.Request.Headers) request.Headers[key] = context.Request.Headers[key];
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) request.Body = reader.ReadToEnd();
				lock (this) response = Answer(request);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + e);
				response = new Response { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(e.Message) };
			}
			try
			{
				context.Response.StatusCode = response.Status;
				context.Response.ContentType = response.ContentType;
				context.Response.ContentLength64 = response.Body.Length;
				context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
				context.Response.Close();
			}
			catch (HttpListenerException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>Answers one request; requests are answered one at a time.</summary>
		public Response Answer(Request request)
		{
			if (request.Path == "bundle") return _bundles.Check(request.Query);
			if (request.Path.StartsWith(Bundles.Folder)) return _bundles.Serve(request.Path.Substring(Bundles.Folder.Length));
			if (request.Path.StartsWith(ApiFolder))
			{
				// the data tables are read at the first call
				if (_api == null) _api = new Api(new Tables(_dataFolder), Players);
				return _api.Answer(request, request.Path.Substring(ApiFolder.Length));
			}
			return Response.NotFound;
		}
	}
}
