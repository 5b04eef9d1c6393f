/*
 * Stand-in for the game's server: in-memory, answers the links in src/Constants.cs and the profile picture.
 * POST /login, /sync, /getdata, /banner take a form body and reply JSON; GET /<id>/picture is a blank
 * 1x1 PNG. Only the request path counts, so requests may also come through it as an HTTP proxy.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

public class GameServer {
	class User {
		public int id;
		public string fb_id, name, email, key;
		public int golds = 100;
		public string levels; // raw JSON array, or null
	}

	static readonly byte[] blankPng = {
		0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
		0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x04, 0x00, 0x00, 0x00, 0xB5, 0x1C, 0x0C,
		0x02, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0x64, 0x60, 0x00, 0x00,
		0x00, 0x06, 0x00, 0x02, 0x30, 0x81, 0xD0, 0x2F, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
		0xAE, 0x42, 0x60, 0x82
	};

	// Plain \" escapes and raw UTF-8 rather than \uXXXX, for simple JSON readers on the game side.
	static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	int port;
	HttpListener listener;
	Thread thread;
	Dictionary<string, User> users = new Dictionary<string, User> ();

	public GameServer (int port) {
		this.port = port;
	}

	public void start () {
		listener = new HttpListener ();
		listener.Prefixes.Add ("http://*:" + port + "/");
		listener.Start ();
		thread = new Thread (loop);
		thread.IsBackground = true;
		thread.Start ();
	}

	void loop () {
		while (listener != null && listener.IsListening) {
			HttpListenerContext ctx;
			try { ctx = listener.GetContext (); } catch (Exception) { return; }
			try {
				handle (ctx);
			} catch (Exception e) {
				Console.WriteLine ("GameServer error: " + e.Message);
				try { ctx.Response.StatusCode = 500; ctx.Response.Close (); } catch (Exception) { }
			}
		}
	}

	void handle (HttpListenerContext ctx) {
		string path = ctx.Request.Url.AbsolutePath;
		string[] parts = path.Trim ('/').Split ('/');
		if (ctx.Request.HttpMethod == "GET" && parts.Length == 2 && parts [0] != "" && parts [1] == "picture") {
			reply (ctx, 200, "image/png", blankPng);
			return;
		}
		if (ctx.Request.HttpMethod != "POST" || (path != "/login" && path != "/sync" && path != "/getdata" && path != "/banner")) {
			reply (ctx, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes ("not found"));
			return;
		}
		string body = new StreamReader (ctx.Request.InputStream, Encoding.UTF8).ReadToEnd ();
		NameValueCollection form = HttpUtility.ParseQueryString (body);
		JsonObject result = new JsonObject { ["status"] = false };
		if (path == "/login") {
			result ["status"] = true;
			result ["data"] = userData (login (form ["email"] ?? "", form ["fb_id"], form ["name"]));
		} else if (path == "/sync") {
			User user = findUser (form ["email"], form ["key"]);
			int postedStars = countStars (form ["levels"]);
			if (user != null && postedStars >= 0 && countStars (user.levels) <= postedStars) {
				int golds;
				int.TryParse (form ["golds"], out golds);
				user.golds = golds;
				user.levels = form ["levels"];
				result ["status"] = true;
			}
		} else if (path == "/getdata") {
			User user = findUser (form ["email"], form ["key"]);
			if (user != null) {
				result ["status"] = true;
				result ["data"] = new JsonObject { ["golds"] = user.golds, ["levels"] = user.levels == null ? null : JsonNode.Parse (user.levels) };
			}
		} else {
			string version = form ["version"] ?? "", device = form ["device"] ?? "";
			result ["status"] = true;
			result ["data"] = new JsonObject { ["version"] = version, ["device"] = device, ["id"] = "banner-" + device + "-" + version };
		}
		reply (ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes (result.ToJsonString (jsonOptions)));
	}

	User login (string email, string fb_id, string name) {
		lock (users) {
			User user;
			if (!users.TryGetValue (email, out user)) {
				user = new User ();
				user.id = users.Count + 1;
				user.email = email;
				user.key = Convert.ToHexString (Guid.NewGuid ().ToByteArray ()).ToLowerInvariant ();
				users [email] = user;
			}
			user.fb_id = fb_id ?? user.fb_id ?? "";
			user.name = name ?? user.name ?? "";
			return user;
		}
	}

	User findUser (string email, string key) {
		User user;
		lock (users)
			return email != null && users.TryGetValue (email, out user) && user.key == key ? user : null;
	}

	static JsonObject userData (User user) {
		return new JsonObject { ["id"] = user.id, ["fb_id"] = user.fb_id, ["name"] = user.name, ["email"] = user.email, ["key"] = user.key };
	}

	// Sum of every level's "star" in an array of packs; 0 for null, -1 when the text is not such JSON.
	static int countStars (string levels) {
		if (levels == null)
			return 0;
		try {
			int total = 0;
			using (JsonDocument doc = JsonDocument.Parse (levels)) {
				foreach (JsonElement pack in doc.RootElement.EnumerateArray ()) {
					foreach (JsonElement level in pack.GetProperty ("levels").EnumerateArray ()) {
						JsonElement star;
						int n;
						if (level.TryGetProperty ("star", out star) && int.TryParse (star.ToString (), out n))
							total += n;
					}
				}
			}
			return total;
		} catch (Exception) {
			return -1;
		}
	}

	static void reply (HttpListenerContext ctx, int status, string contentType, byte[] bytes) {
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = contentType;
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write (bytes, 0, bytes.Length);
		ctx.Response.Close ();
	}

	public static void Main (string[] args) {
		int port = args.Length > 0 ? int.Parse (args [0]) : 8765;
		GameServer server = new GameServer (port);
		server.start ();
		Console.WriteLine ("GameServer listening on http://*:" + port + "/");
		Thread.Sleep (Timeout.Infinite);
	}
}
