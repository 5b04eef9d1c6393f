/*
 * Scene-level tests for the intro, pack and level selection, how-to-play paging, the more-games
 * web view, mute, ads, scene loading and the Start Game shortcut. Most tests drive the scenes
 * through run; some load a scene straight through SceneManager.load to skip the menus. Screen is
 * 1080 by 1920 unless a test changes it, and the ads test puts it back in finally so that later
 * tests see the same size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScreensTests : GameTest
{
	[Fact]
	public void startShowsIntroMenuAndLoginIcon ()
	{
		// 1.6875 is 1080 / 640.
		Assert.Equal (1.6875f, GlobalVar.SharedInstance.scaleX);
		Assert.Null (find ("BtnSelectLevel"));
		// The menu buttons only appear once the intro ends: the logo and footer settle by 2.5
		// seconds, and the buttons exist a second later.
		run ("wait 2.5");
		Assert.Equal (1440, find ("logo").transform.position.y);
		Assert.Equal (-24, find ("footer").transform.position.y);
		run ("wait 1");
		Assert.NotNull (find ("BtnSelectLevel"));
		Assert.Equal ("img_login", get<Image> ("BtnLogin/Image").sprite.name);
	}

	[Fact]
	public void packsShowTotalsLocksAndPages ()
	{
		run ("wait 3", "click BtnSelectLevel", "wait 1");
		Assert.Equal ("Easy", get<Text> ("it_0/title").text);
		Assert.Equal ("Package 1", get<Text> ("it_0/packageName").text);
		Assert.Equal ("Total: 0/6", get<Text> ("it_0/txtStar").text);
		Assert.Null (find ("it_0/img_lock"));
		Assert.NotNull (find ("it_1/img_lock"));
		// A locked pack has no Button, so clicking it does nothing.
		Assert.Null (get<Button> ("it_1"));
		// One drag moves the container a full 1080-wide page; going one page further and back
		// again lands on the same page.
		run ("drag -400 0", "wait 1");
		Assert.Equal (-1080, find ("container").transform.position.x, 1);
		Assert.Equal (0, find ("it_1").transform.position.x, 1);
		run ("drag -400 0", "wait 1", "drag 400 0", "wait 1");
		Assert.Equal (-1080, find ("container").transform.position.x, 1);
		run ("click it_0", "wait 1");
		Assert.Equal ("SELECT LEVEL \"Easy\"", get<Text> ("title").text);
		run ("click btnBack", "wait 1");
		Assert.NotNull (find ("SelectPackageScreen"));
		run ("click btnBack", "wait 1");
		Assert.NotNull (find ("MainScreen"));
	}

	[Fact]
	public void levelsShowPagesOfTwelveStarsAndLocks ()
	{
		// Level 13 is the first level of pack 4, so it_0 shows 2 of 3 stars. it_1, the next level,
		// is unmasked, and it_2 is masked.
		Database.SharedInstance.updateLevel (Database.SharedInstance.getLevel (13), 2, 0);
		GlobalVar.SharedInstance.packageSelected = Database.SharedInstance.getPackage (4);
		SceneManager.load ("SelectLevel");
		run ("wait 0.5");
		Assert.Equal ("SELECT LEVEL \"Expert\"", get<Text> ("title").text);
		// Pages hold twelve levels, so it_12 is the first item of the second page.
		Assert.Equal (new Vector3 (690, -50, 0), find ("it_12").transform.localPosition);
		Assert.Equal ("starActive", get<Image> ("it_0/star_2").sprite.name);
		Assert.Equal ("star", get<Image> ("it_0/star_3").sprite.name);
		Assert.Null (find ("it_1/mask_mc"));
		Assert.NotNull (find ("it_2/mask_mc"));
		Assert.Equal ("dotActive", get<Image> ("dot_0").sprite.name);
		run ("drag -400 0", "wait 1.5");
		Assert.Equal ("dotActive", get<Image> ("dot_1").sprite.name);
		Assert.Equal (-1080, find ("container").transform.position.x, 1);
		Assert.InRange (find ("it_12").transform.position.x, 0, Screen.width);
		LevelPageControl pages = get<LevelPageControl> ("pageControl");
		// createContent and setActivePage are called directly to check the dot without a swipe.
		pages.createContent (2);
		pages.setActivePage (1);
		Assert.Equal ("dotActive", get<Image> ("dot_1").sprite.name);
		run ("click it_1", "wait 1");
		Assert.Equal ("LEVEL 14", get<Text> ("lbLevel").text);
	}

	[Fact]
	public void howToPlayTurnsPagesAndSkips ()
	{
		run ("wait 3", "click BtnHowToPlay", "wait 1");
		Assert.Equal ("dotActive", get<Image> ("btn1").sprite.name);
		Assert.True (get<Animator> ("content1").enabled);
		Assert.False (get<Animator> ("content2").enabled);
		Assert.Equal ("Help", get<Animator> ("content2").state);
		// Dragging right on the first page springs back to 540.
		run ("drag 400 0", "wait 1");
		Assert.Equal (540, find ("container").transform.position.x, 1);
		run ("drag -400 0", "wait 1");
		Assert.Equal ("dotActive", get<Image> ("btn2").sprite.name);
		Assert.Equal ("dot", get<Image> ("btn1").sprite.name);
		Assert.True (get<Animator> ("content2").enabled);
		Assert.False (get<Animator> ("content1").enabled);
		Assert.Equal (-540, find ("container").transform.position.x, 1);
		// A left drag undone by a right drag before it settles leaves the second page in place.
		run ("drag -400 0", "drag 400 0", "wait 1.5");
		Assert.Equal ("dotActive", get<Image> ("btn2").sprite.name);
		Assert.Equal (-540, find ("container").transform.position.x, 1);
		run ("click BtnSkip", "wait 1");
		Assert.NotNull (find ("MainScreen"));
	}

	[Fact]
	public void moreGamesShowsCatalogAndGoesBack ()
	{
		run ("wait 3", "click BtnMoreGames", "wait 1");
		WebViewObject web = get<WebViewObject> ("webHolder/WebViewObject");
		Assert.Equal ("http://catalog.example", web.url);
		Assert.True (web.visibility);
		// Only the bottom margin is set, to 139.
		Assert.Equal ("0,0,0,139", web.margins);
		run ("click btnBack");
		// Back hides the web view at once and removes its holder before the main screen returns.
		Assert.False (web.visibility);
		Assert.Null (find ("webHolder"));
		run ("wait 1");
		Assert.NotNull (find ("MainScreen"));
	}

	[Fact]
	public void muteSwapsIconKeepsChoiceAndSilencesSounds ()
	{
		Assert.True (get<AudioSource> ("GameMusic").isPlaying);
		play (1);
		run ("click btnMute");
		Assert.False (get<AudioSource> ("GameMusic").isPlaying);
		Assert.Equal ("spriteMute", get<Image> ("btnMute").sprite.name);
		restart ();
		// Mute is kept across the restart.
		Assert.False (get<AudioSource> ("GameMusic").isPlaying);
		play (1);
		run ("drag -300 0", "drag 300 0", "drag 0 300", "drag 0 -300", "wait 1");
		Assert.DoesNotContain ("Sound: moveSound", log.ToString ());
		run ("click btnMute");
		Assert.Equal ("spriteUnMute", get<Image> ("btnMute").sprite.name);
		run ("drag -300 0", "drag 300 0", "drag 0 300", "drag 0 -300", "wait 1");
		Assert.Contains ("Sound: moveSound", log.ToString ());
	}

	[Fact]
	public void adsPickBannerOrInterstitialAndStop ()
	{
		play (1);
		// At 1080x1920 a banner is used; at 640x960 the same level uses interstitial type 1, which
		// is shown on the win and stopped on replay.
		Assert.Equal (0, get<BannerAdmob> ("BannerAdmob").bannerType);
		Assert.Contains ("BannerAdmob: request banner", log.ToString ());
		Screen.width = 640;
		Screen.height = 960;
		try {
			play (1);
			Assert.Equal (1, get<BannerAdmob> ("BannerAdmob").bannerType);
			Assert.Contains ("BannerAdmob: request interstitial", log.ToString ());
			run ("click btnHint", "click popupAlertInfoHint/btnYes", "wait 30");
			Assert.Contains ("BannerAdmob: show interstitial", log.ToString ());
			run ("click popupEndGame/btnReplay");
			Assert.Contains ("BannerAdmob: stop interstitial", log.ToString ());
		} finally {
			Screen.width = 1080;
			Screen.height = 1920;
		}
		// A text split on a marker gives one more piece than the number of matches, so the piece
		// counts compare the stop-banner count before and after.
		int stops = log.ToString ().Split ("BannerAdmob: stop banner").Length;
		SceneManager.load ("HowToPlay");
		run ("wait 0.1");
		Assert.Equal (stops + 1, log.ToString ().Split ("BannerAdmob: stop banner").Length);
	}

	[Fact]
	public void sceneLoadsClearListenersAndKeepServicesSingle ()
	{
		bool heard = false;
		Messenger.AddListener<bool> (Constants.EVENT_LOGINFB_STATUS, status => heard = true);
		// Loading a scene drops the listener, so the broadcast that follows is not heard.
		SceneManager.load ("Main");
		Messenger.Broadcast<bool> (Constants.EVENT_LOGINFB_STATUS, true);
		Assert.False (heard);
		run ("wait 0.1");
		List<string> names = new List<string> ();
		foreach (GameObject go in SceneManager.objects) {
			if (SceneManager.inScene (go)) {
				names.Add (go.name);
			}
		}
		foreach (string service in new string[] { "FacebookBox", "GameMusic", "ServerConnection", "BannerAdmob" }) {
			// Each service object appears exactly once in the scene after the reload.
			Assert.Single (names, service);
		}
	}

	[Fact]
	public void startGameOpensTheDefaultLevel ()
	{
		// On fresh data, StartGame on a bare UIManager opens level 18 of package 4.
		new GameObject ("UIManager").AddComponent<UIManager> ().StartGame ();
		run ("wait 0.5");
		Assert.Equal ("LEVEL 18", get<Text> ("lbLevel").text);
		Assert.Equal (4, GlobalVar.SharedInstance.packageSelected.id);
	}
}
