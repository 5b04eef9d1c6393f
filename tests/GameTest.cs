/*
 * Starts each test as a new player: an empty persistent data folder, no profile, the host's Main
 * scene. Debug output is kept in log. The server stand-in runs once, on the port of Constants.
 */
using System;
using System.IO;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTest : IDisposable
{
	static GameServer server;
	protected string dataDir = Path.Combine (Path.GetTempPath (), "game-test-" + Guid.NewGuid ().ToString ("N"));
	protected StringWriter log = new StringWriter ();

	public GameTest ()
	{
		Environment.SetEnvironmentVariable ("GAME_DATA_DIR", dataDir);
		Environment.SetEnvironmentVariable ("FB_PROFILE", null);
		Console.SetOut (log);
		start ();
	}

	// Quits and starts the game again on the same data, as a player restarting it.
	protected void restart ()
	{
		SceneManager.quit ();
		start ();
	}

	void start ()
	{
		typeof(GlobalVar).GetField ("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
		typeof(ServerConnection).GetField ("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
		FB.LogOut ();
		Messenger.Cleanup ();
		Program.start ();
	}

	protected static void startServer ()
	{
		if (server == null) {
			GameServer s = new GameServer (new Uri (Constants.LINK_LOGIN).Port);
			s.start ();
			server = s;
		}
	}

	protected string run (params string[] commands)
	{
		string output = "";
		foreach (string command in commands) {
			output += Program.run (command);
		}
		return output;
	}

	protected GameObject find (string path)
	{
		return Program.find (path);
	}

	protected T get<T> (string path) where T : class
	{
		return find (path).GetComponent<T> ();
	}

	// Opens a level as its tile does.
	protected void play (int level)
	{
		GlobalVar.SharedInstance.levelSelected = Database.SharedInstance.getLevel (level);
		SceneManager.load ("PlayGame");
		run ("wait 0.5");
	}

	public void Dispose ()
	{
		SceneManager.quit ();
		Console.SetOut (new StreamWriter (Console.OpenStandardOutput ()) { AutoFlush = true });
		Directory.Delete (dataDir, true);
	}
}
