/*
 * Tests the game's online side against a local server started by startServer. They mix direct form
 * posts to the server links with scripted UI steps given to run. The post helper sends name/value
 * pairs and parses the JSON reply. The login helper fakes a social login: it puts a profile into
 * FB_PROFILE, which the game's login reads, then clicks the login button. serverData reads back
 * what the server stores, using the key the game saved in PlayerPrefs at login, so it only works
 * after a login has completed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : GameTest
{
	/// <summary>
	/// One static client is shared by every request in the class.
	/// </summary>
	static HttpClient http = new HttpClient ();

	/// <summary>
	/// fields alternate name and value: ("email", e, "key", k) becomes the form {email=e, key=k}. A
	/// repeated name keeps its last value, and an odd count runs fields[i + 1] past the end.
	/// </summary>
	static JsonNode post (string url, params string[] fields)
	{
		Dictionary<string, string> form = new Dictionary<string, string> ();
		for (int i = 0; i < fields.Length; i += 2) {
			form [fields [i]] = fields [i + 1];
		}
		// Both .Result calls block, so the request and the body read finish before the method
		// returns; a body that is not JSON makes Parse throw.
		return JsonNode.Parse (http.PostAsync (url, new FormUrlEncodedContent (form)).Result.Content.ReadAsStringAsync ().Result);
	}

	static string profile (string email)
	{
		// The id 1001 here is the fb_id the login tests assert. The email is pasted in without
		// escaping, so it must hold no quote characters.
		return "{\"id\":\"1001\",\"name\":\"Ann Lee\",\"email\":\"" + email + "\"}";
	}

	static JsonNode serverData (string email)
	{
		// The key comes from PlayerPrefs, so the call needs a completed login first; a reply with
		// a false status fails the test before its data is used.
		JsonNode reply = post (Constants.LINK_GET_DATA, "email", email, "key", PlayerPrefs.GetString ("key"));
		Assert.True ((bool)reply ["status"]);
		return reply ["data"];
	}

	// The local levels JSON with one level's stars raised.
	static string withStars (int level, int star)
	{
		// Only a level whose JSON text reads exactly {"id":N,"star":0, is changed: withStars(2, 3)
		// turns {"id":2,"star":0, into {"id":2,"star":3,. The trailing comma keeps id 2 from
		// matching id 20. If the level already has stars, nothing is replaced.
		return Database.SharedInstance.getListLevels ().Replace ("{\"id\":" + level + ",\"star\":0,", "{\"id\":" + level + ",\"star\":" + star + ",");
	}

	void login (string email)
	{
		startServer ();
		Environment.SetEnvironmentVariable ("FB_PROFILE", profile (email));
		// The login button is only clicked after the 3-second wait, and the 0.5-second wait gives
		// the server reply time to be applied.
		run ("wait 3", "click BtnLogin", "wait 0.5");
	}

	void winWithHint (int level)
	{
		play (level);
		// A hint costs 10 coins and plays the level out; 30 seconds is enough for the end popup to
		// appear.
		run ("click btnHint", "click popupAlertInfoHint/btnYes", "wait 30");
		Assert.NotNull (find ("popupEndGame"));
	}

	[Fact]
	public void loginFetchesUserCoinsAndLevelsAndLogoutClearsThem ()
	{
		startServer ();
		string email = "login@example.com";
		// The user is registered and seeded with 70 golds and 3 stars on level 2 before the game
		// logs in, so those values can only have come from the server.
		JsonNode user = post (Constants.LINK_LOGIN, "email", email, "fb_id", "1001", "name", "Ann Lee") ["data"];
		post (Constants.LINK_SYNC_DATA, "email", email, "key", (string)user ["key"], "golds", "70", "levels", withStars (2, 3));
		login (email);
		Assert.Equal ("1001", GlobalVar.SharedInstance.user.getFBID ());
		Assert.Equal ("Ann Lee", PlayerPrefs.GetString ("name"));
		Assert.Equal ((int)user ["id"], PlayerPrefs.GetInt ("id"));
		Assert.Equal ((string)user ["key"], PlayerPrefs.GetString ("key"));
		Assert.Equal (70, PlayerPrefs.GetInt ("golds"));
		Assert.Equal (3, Database.SharedInstance.getLevel (2).star);
		Assert.Equal ("img_logout", get<Image> ("BtnLogin/Image").sprite.name);

		bool loggedIn = true;
		// loggedIn starts true, so the assert after the click proves that a false status was
		// broadcast.
		Messenger.AddListener<bool> (Constants.EVENT_LOGINFB_STATUS, status => loggedIn = status);
		// Clicking while logged in logs out and falls back to a guest with 100 golds.
		run ("click BtnLogin");
		Assert.False (loggedIn);
		Assert.Equal ("Guest", GlobalVar.SharedInstance.user.getFullName ());
		Assert.Equal (100, GlobalVar.SharedInstance.user.getGolds ());
		Assert.Equal ("", PlayerPrefs.GetString ("fb_id"));
		Assert.Equal ("img_login", get<Image> ("BtnLogin/Image").sprite.name);

		// With no profile in the variable, the login attempt ends as a cancelled login and leaves
		// fb_id empty.
		Environment.SetEnvironmentVariable ("FB_PROFILE", null);
		run ("click BtnLogin", "wait 0.5");
		Assert.Contains ("User cancelled login", log.ToString ());
		Assert.Equal ("", PlayerPrefs.GetString ("fb_id"));
		Assert.Equal ("img_login", get<Image> ("BtnLogin/Image").sprite.name);
	}

	[Fact]
	public void winSyncsCoinsAndLevelsToServer ()
	{
		login ("win@example.com");
		winWithHint (1);
		JsonNode data = serverData ("win@example.com");
		// 100 start golds minus the 10-coin hint gives 90. A hint win stores star 0 and is_play 1,
		// and the server copy must match the local levels JSON exactly.
		Assert.Equal (90, (int)data ["golds"]);
		Assert.Contains ("{\"id\":1,\"star\":0,\"is_play\":1}", data ["levels"].ToJsonString ());
		Assert.Equal (Database.SharedInstance.getListLevels (), data ["levels"].ToJsonString ());
	}

	[Fact]
	public void startSyncPushesOrTakesServerCopy ()
	{
		string email = "start@example.com";
		login (email);
		// Right after login the server has no levels. The restart's start sync pushes the local
		// copy, and the second restart, after the server copy was changed, pulls 55 golds and 2
		// stars on level 3 instead.
		Assert.Null (serverData (email) ["levels"]);
		restart ();
		run ("wait 0.5");
		Assert.Equal (Database.SharedInstance.getListLevels (), serverData (email) ["levels"].ToJsonString ());

		post (Constants.LINK_SYNC_DATA, "email", email, "key", PlayerPrefs.GetString ("key"), "golds", "55", "levels", withStars (3, 2));
		restart ();
		run ("wait 0.5");
		Assert.Equal (55, PlayerPrefs.GetInt ("golds"));
		Assert.Equal (2, Database.SharedInstance.getLevel (3).star);
	}

	[Fact]
	public void remindLoginHoldsTimerUntilNo ()
	{
		// Level 4 raises the remind-login popup while logged out. Its timer stays at 00 while the
		// popup is open and counts 2 seconds once No closes it.
		play (4);
		run ("wait 2");
		Assert.NotNull (find ("popupRemindLogin"));
		Assert.Equal ("00", get<Text> ("lbTimeS").text);
		run ("click popupRemindLogin/btnNo", "wait 2.5");
		Assert.Null (find ("popupRemindLogin"));
		Assert.Equal ("02", get<Text> ("lbTimeS").text);
	}

	[Fact]
	public void remindLoginYesLogsInAndSyncs ()
	{
		startServer ();
		Environment.SetEnvironmentVariable ("FB_PROFILE", profile ("remind@example.com"));
		play (4);
		// Because FB_PROFILE is set, Yes logs in and pushes the levels; the timer still runs
		// afterwards.
		run ("click popupRemindLogin/btnYes", "wait 2.5");
		Assert.Null (find ("popupRemindLogin"));
		Assert.Equal ("1001", PlayerPrefs.GetString ("fb_id"));
		Assert.Equal (Database.SharedInstance.getListLevels (), serverData ("remind@example.com") ["levels"].ToJsonString ());
		Assert.Equal ("02", get<Text> ("lbTimeS").text);
	}

	[Fact]
	public void playShowsNameCoinsAndNoAvatarWithoutProxy ()
	{
		login ("name@example.com");
		play (1);
		run ("wait 0.5");
		Assert.Equal ("Ann Lee", get<Text> ("txtName").text);
		Assert.Equal ("100", get<Text> ("txtGolds").text);
		// In this process the avatar callback is logged but no texture reaches the avatar image.
		Assert.Contains ("avatarCallback", log.ToString ());
		Assert.Null (get<RawImage> ("avatar").texture);
	}

	// HttpClient reads http_proxy once per process, at its first request, so the proxied game runs
	// in a process of its own, as the README starts it.
	[Fact]
	public void avatarShowsThroughProxy ()
	{
		startServer ();
		// The child game gets its own data directory so it shares no saved state with this
		// process; the directory is removed afterwards.
		string dir = dataDir + "-proxy";
		ProcessStartInfo info = new ProcessStartInfo ("dotnet", Path.Combine (AppContext.BaseDirectory, "Host.dll"));
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.Environment ["GAME_DATA_DIR"] = dir;
		info.Environment ["FB_PROFILE"] = profile ("proxy@example.com");
		// The proxy port is read from the login link, which points at the local server.
		info.Environment ["http_proxy"] = "http://localhost:" + new Uri (Constants.LINK_LOGIN).Port;
		Process game = Process.Start (info);
		// The script logs in, opens the first pack and the first level, then show prints the scene
		// so the avatar texture can be matched.
		game.StandardInput.Write ("wait 3\nclick BtnLogin\nwait 0.5\nclick BtnSelectLevel\nwait 1\nclick it_0\nwait 1\nclick it_0\nwait 1\nshow\n");
		// Closing stdin ends the script. Reading all output before WaitForExit keeps the child
		// from stalling on a full output pipe.
		game.StandardInput.Close ();
		string output = game.StandardOutput.ReadToEnd ();
		game.WaitForExit ();
		Directory.Delete (dir, true);
		Assert.Matches ("avatar \\(.*\\) texture /1001/picture", output);
	}

	[Fact]
	public void shareAfterWinPostsOrAsksToLogin ()
	{
		winWithHint (1);
		run ("click popupEndGame/btnShareFB", "wait 1");
		Assert.Equal ("Please login before sharing to Facebook wall.", get<Text> ("popupAlertMessage/txt").text);
		Assert.DoesNotContain ("FB.FeedShare", log.ToString ());

		// After the refusal, the test returns to the menu, logs in and wins again; a hint win has
		// 0 stars, which the shared text reports.
		run ("click popupAlertMessage/btnYes", "click popupEndGame/btnMenu", "wait 1");
		login ("share@example.com");
		winWithHint (1);
		run ("click popupEndGame/btnShareFB");
		Assert.Contains ("FB.FeedShare would post \"I just finished level 1 with 0 star(s)\"", log.ToString ());
	}

	/// <summary>
	/// Receives the server reply for the banner test; the reply string reaches data through the
	/// method named in the postGetIdBanner call.
	/// </summary>
	class BannerReply : MonoBehaviour
	{
		public string data;

		void onBanner (string reply)
		{
			data = reply;
		}
	}

	[Fact]
	public void getIdBannerRepliesToTarget ()
	{
		startServer ();
		GameObject target = new GameObject ("bannerTarget");
		BannerReply reply = target.AddComponent<BannerReply> ();
		// The reply goes to onBanner on the target object, and the server echoes back the version
		// and device it was sent.
		find ("ServerConnection").GetComponent<ServerConnection> ().postGetIdBanner (target, "onBanner", "1.2", "android");
		run ("wait 0.1");
		JsonNode data = JsonNode.Parse (reply.data);
		Assert.True ((bool)data ["status"]);
		Assert.Equal ("1.2", (string)data ["data"] ["version"]);
		Assert.Equal ("android", (string)data ["data"] ["device"]);
	}
}
