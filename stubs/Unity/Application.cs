// Stand-in for the Unity engine's services: Application, Screen, Camera, Input, Time, Debug,
// PlayerPrefs (a JSON file in the persistent data folder), Resources and WWW over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		LinuxPlayer,
		Android,
		IPhonePlayer
	}

	public static class Application
	{
		public static RuntimePlatform platform {
			// Always Linux here, whatever the host runs on, where Unity reports the real platform.
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static string dataPath {
			get { return AppContext.BaseDirectory.TrimEnd ('/'); }
		}

		// GAME_DATA_DIR names the persistent data folder.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable ("GAME_DATA_DIR");
				if (string.IsNullOrEmpty (path)) {
					path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "PuzzleGame");
				}
				Directory.CreateDirectory (path);
				return path;
			}
		}

		public static string temporaryCachePath {
			get { return Path.Combine (Path.GetTempPath (), "PuzzleGame"); }
		}

		public static void LoadLevel (string name)
		{
			SceneManager.pendingScene = name;
		}

		public static void OpenURL (string url)
		{
			// Only logs the address, where Unity opens it in the browser.
			Debug.Log ("OpenURL: " + url);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Settable, with fixed defaults, where Unity's are read-only and give the real resolution.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public class Camera : Behaviour
	{
		public static Camera main { get; } = new Camera ();
		public float orthographicSize = 5;

		public int pixelWidth {
			get { return Screen.width; }
		}

		public int pixelHeight {
			get { return Screen.height; }
		}

		public Vector3 ScreenToWorldPoint (Vector3 position)
		{
			// Ignores the camera's position, so the screen centre always maps to world x and y of
			// 0, unlike Unity.
			float unit = orthographicSize * 2 / Screen.height;
			return new Vector3 ((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	// The host sets the mouse for each frame.
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool buttonDown;
		public static bool buttonUp;

		public static bool GetMouseButtonDown (int button)
		{
			return button == 0 && buttonDown;
		}

		public static bool GetMouseButtonUp (int button)
		{
			return button == 0 && buttonUp;
		}

		public static int touchCount {
			// Never any touches, unlike Unity on a touch screen.
			get { return 0; }
		}

		public static Touch[] touches {
			get { return new Touch[0]; }
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.WriteLine ("Error: " + message);
		}
	}

	public static class PlayerPrefs
	{
		static string file {
			get { return Path.Combine (Application.persistentDataPath, "playerprefs.json"); }
		}

		static Dictionary<string, JsonElement> load ()
		{
			if (!File.Exists (file)) {
				return new Dictionary<string, JsonElement> ();
			}
			return JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (file));
		}

		static void save (string key, object value)
		{
			Dictionary<string, JsonElement> prefs = load ();
			if (value == null) {
				prefs.Remove (key);
			} else {
				prefs [key] = JsonSerializer.SerializeToElement (value);
			}
			File.WriteAllText (file, JsonSerializer.Serialize (prefs));
		}

		public static bool HasKey (string key)
		{
			return load ().ContainsKey (key);
		}

		public static int GetInt (string key)
		{
			JsonElement value;
			return load ().TryGetValue (key, out value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32 () : 0;
		}

		public static string GetString (string key)
		{
			JsonElement value;
			return load ().TryGetValue (key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString () : "";
		}

		public static void SetInt (string key, int value)
		{
			save (key, value);
		}

		public static void SetString (string key, string value)
		{
			save (key, value);
		}

		public static void DeleteKey (string key)
		{
			save (key, null);
		}
	}

	public static class Resources
	{
		public static Object Load (string path, Type systemTypeInstance)
		{
			// Finds only a PNG and returns a blank named texture, ignoring the asked type, where
			// Unity loads the asset itself.
			return File.Exists (Path.Combine (Application.dataPath, "Resources", path + ".png")) ? new Texture2D { name = path } : null;
		}
	}

	public class WWWForm
	{
		internal Dictionary<string, string> fields = new Dictionary<string, string> ();

		public void AddField (string fieldName, string value)
		{
			fields [fieldName] = value;
		}
	}

	// Runs the request at once, so it is done when the coroutine next looks.
	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };
		string url;
		public string text;
		public byte[] bytes;
		public string error;
		public bool isDone;

		public WWW (string url) : this (url, null)
		{
		}

		public WWW (string url, WWWForm form)
		{
			this.url = url;
			try {
				HttpResponseMessage response = form == null ? client.GetAsync (url).Result : client.PostAsync (url, new FormUrlEncodedContent (form.fields)).Result;
				bytes = response.Content.ReadAsByteArrayAsync ().Result;
				text = System.Text.Encoding.UTF8.GetString (bytes);
				if (!response.IsSuccessStatusCode) {
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				error = (e.InnerException ?? e).Message;
				text = "";
				bytes = new byte[0];
			}
			isDone = true;
		}

		public Texture2D texture {
			get { return error == null ? new Texture2D { name = new Uri (url).AbsolutePath } : null; }
		}

		public void Dispose ()
		{
		}
	}
}
