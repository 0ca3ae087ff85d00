// Stand-in for the game's server over HTTP on 127.0.0.1: /oauth, /api (see Api.cs for the protocol) and /files/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MsgPack;
using MsgPack.Serialization;

namespace GameServer
{
	public class Server
	{
		HttpListener listener;
		Api api;
		Seed seed;

		public int Port { get; private set; }

		/// <summary>Seconds between two free tickets while below the maximum.</summary>
		public int RefillSeconds { get; set; } = 1800;

		/// <summary>Starts listening on 127.0.0.1:port (0 = a free port, see Port).</summary>
		public void Start(int port)
		{
			var masterKey = Environment.GetEnvironmentVariable("QUAVOTO_MASTER_KEY");
			if (string.IsNullOrEmpty(masterKey))
				throw new InvalidOperationException("QUAVOTO_MASTER_KEY is not set: set it to the manifest key the client's Crypt shares (see README.md).");
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			seed = Seed.Load(Path.Combine(AppContext.BaseDirectory, "data"), masterKey);
			api = new Api(seed, RefillSeconds);
			listener = new HttpListener();
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			listener.Prefixes.Add($"http://localhost:{port}/");
			listener.Start();
			Port = port;
			var l = listener;
			new Thread(() =>
			{
				while (l.IsListening)
				{
					try
					{
						var c = l.GetContext();
						ThreadPool.QueueUserWorkItem(_ => Serve(c));
					}
					catch (Exception)
					{
						return;
					}
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener?.Close();
			listener = null;
		}

		void Serve(HttpListenerContext c)
		{
			int status = 200;
			byte[] body;
			var type = "application/x-msgpack";
			try
			{
				var rq = c.Request;
				var path = rq.Url.AbsolutePath;
				var input = new MemoryStream();
				rq.InputStream.CopyTo(input);
				// Absolute URLs follow the address the client used.
				var files = "http://" + rq.UserHostName + "/files/";
				if (path.StartsWith("/files/"))
				{
					body = FileBytes(Uri.UnescapeDataString(path.Substring(7)), Form(rq, input.ToArray()));
					type = "application/octet-stream";
				}
				else if (rq.HttpMethod != "POST")
					throw new HttpError(405, "POST only");
				else if (path == "/oauth")
				{
					var uuid = Unpacking.UnpackObject(input.ToArray()).Value.AsList()[0].AsString();
					lock (api) body = Pack(Api.M("token", api.Oauth(uuid)));
				}
				else if (path == "/api")
				{
					var auth = rq.Headers["Authorization"] ?? "";
					var req = Unpacking.UnpackObject(input.ToArray()).Value.AsList();
					lock (api) body = Pack(api.Handle(api.Find(auth.StartsWith("Bearer ") ? auth.Substring(7) : null), req, files));
				}
				else
					throw new HttpError(404, "not found");
			}
			catch (Exception e)
			{
				status = e is HttpError h ? h.Status : e is InvalidOperationException || e is UnpackException || e is KeyNotFoundException
					|| e is ArgumentException || e is InvalidCastException || e is IndexOutOfRangeException ? 400 : 500;
				if (status == 500) Console.Error.WriteLine(e);
				body = Encoding.UTF8.GetBytes(e is HttpError || status == 500 ? e.Message : "bad request: " + e.Message);
				type = "text/plain; charset=utf-8";
			}
			try
			{
				c.Response.StatusCode = status;
				c.Response.ContentType = type;
				c.Response.ContentLength64 = body.Length;
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		byte[] FileBytes(string path, Dictionary<string, string> form)
		{
			var p = path.Split('/');
			if (p[0] == "icon" || p[0] == "ads")
				return seed.Blank;
			if (p.Length == 3 && p[0] == "assets" && seed.Assets.TryGetValue(p[2], out var a))
				return a.Bytes;
			if (p.Length == 3 && p[0] == "manifests" && seed.Manifests.TryGetValue(p[2], out var m))
				return form.GetValueOrDefault("s3_encryption_key") == m.Key ? m.Bytes : throw new HttpError(403, "wrong or missing s3_encryption_key");
			throw new HttpError(404, "no such file");
		}

		// Download form fields: query string, urlencoded or multipart body.
		static Dictionary<string, string> Form(HttpListenerRequest rq, byte[] body)
		{
			var f = new Dictionary<string, string>();
			void Add(string q)
			{
				foreach (var kv in q.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int i = kv.IndexOf('=');
					f[WebUtility.UrlDecode(i < 0 ? kv : kv.Substring(0, i))] = i < 0 ? "" : WebUtility.UrlDecode(kv.Substring(i + 1));
				}
			}
			Add(rq.Url.Query);
			var ct = rq.ContentType ?? "";
			var text = Encoding.UTF8.GetString(body);
			if (ct.StartsWith("multipart/form-data"))
			{
				var boundary = "--" + ct.Substring(ct.IndexOf("boundary=") + 9).Trim('"');
				foreach (var part in text.Split(boundary))
				{
					var m = Regex.Match(part, "name=\"?([^\";\r\n]*)\"?.*?\r\n\r\n(.*)\r\n$", RegexOptions.Singleline);
					if (m.Success) f[m.Groups[1].Value] = m.Groups[2].Value;
				}
			}
			else
				Add(text);
			return f;
		}

		static byte[] Pack(MessagePackObject o)
		{
			return MessagePackSerializer.Get<MessagePackObject>().PackSingleObject(o);
		}
	}
}
