/*
 * Drives the play screen through scripted clicks, drags and waits, then checks board moves,
 * scoring, popups, undo and reset, hints, coin purchase and progress kept across restarts. cell
 * turns an arrow's anchored position back into board units so that moves can be compared as small
 * integer vectors. hint pays for a hint and waits for it to finish; tests that use it start with
 * 100 coins or set their coins first. Some tests call Database, GlobalVar and UserInfo directly to
 * set up or check state.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
	// Where the arrow of that name stands, as a board cell.
	Vector2 cell (string arrow)
	{
		// Cells are 109 units apart with a 49.5 offset, and y is negated: a position of (267.5,
		// -158.5) gives ((267.5 - 49.5) / 109, (158.5 - 49.5) / 109) = (2, 1).
		Vector2 p = ((RectTransform)find (arrow).transform).anchoredPosition;
		return new Vector2 ((p.x - 49.5f) / 109f, (-p.y - 49.5f) / 109f);
	}

	void hint ()
	{
		// 30 seconds lets the hint play every step before the end popup is checked.
		run ("click btnHint", "click popupAlertInfoHint/btnYes", "wait 30");
	}

	[Fact]
	public void playBuildsBoardSwipesAndTaps ()
	{
		play (2);
		Assert.Equal ("LEVEL 2", get<Text> ("lbLevel").text);
		Assert.NotNull (find ("destination_aa"));
		Assert.NotNull (find ("destination_bb"));
		Assert.NotNull (find ("border_6_6"));
		Assert.Contains ("arrow_4_4 (644, 1014) rotation 270 sprite Arrows2 button", run ("show"));
		// The left swipe moves arrow_2_3 from (3, 2) to (2, 2) but leaves arrow_4_4 in place. The
		// click then moves only arrow_4_4, and the down swipe does not move it.
		run ("drag -300 0", "wait 0.5");
		Assert.Equal (new Vector2 (2, 2), cell ("arrow_2_3"));
		Assert.Equal (new Vector2 (4, 4), cell ("arrow_4_4"));
		run ("click arrow_4_4", "wait 0.5");
		Assert.Equal (new Vector2 (4, 3), cell ("arrow_4_4"));
		run ("drag 0 -300", "wait 0.5");
		Assert.Equal (new Vector2 (4, 3), cell ("arrow_4_4"));
		int time = int.Parse (get<Text> ("lbTimeS").text);
		run ("wait 2");
		Assert.Equal (time + 2, int.Parse (get<Text> ("lbTimeS").text));
	}

	[Fact]
	public void winScoresSavesAndOffersNextReplayMenu ()
	{
		play (1);
		// Level 1 is solved by four left swipes; the extra 2.5 seconds lets the end popup open.
		for (int i = 0; i < 4; i++) {
			run ("drag -300 0", "wait 0.5");
		}
		run ("wait 2.5");
		Assert.Equal ("5", get<Text> ("popupEndGame/txtGold").text);
		Assert.Equal (1, find ("popupEndGame/star3").transform.localScale.x);
		// 100 start golds plus the 5 shown reward gives 105; the 3 stars also count toward package
		// 1's starCurrent.
		Assert.Equal (105, PlayerPrefs.GetInt ("golds"));
		Assert.Equal (3, Database.SharedInstance.getLevel (1).star);
		Assert.Equal (1, Database.SharedInstance.getLevel (1).isPlay);
		Assert.Equal (3, Database.SharedInstance.getPackage (1).starCurrent);
		run ("click popupEndGame/btnNext", "wait 0.5");
		Assert.Equal ("LEVEL 2", get<Text> ("lbLevel").text);
		hint ();
		run ("click popupEndGame/btnReplay", "wait 0.5");
		Assert.Equal ("LEVEL 2", get<Text> ("lbLevel").text);
		Assert.Null (find ("popupEndGame"));
		hint ();
		run ("click popupEndGame/btnMenu", "wait 1");
		Assert.NotNull (find ("MainScreen"));
	}

	[Fact]
	public void nextAtLockedPackEndAndAfterLastLevelExplains ()
	{
		play (4);
		// Level 4 shows the remind-login popup while logged out, so it is dismissed before the
		// hint.
		run ("click popupRemindLogin/btnNo");
		hint ();
		run ("click popupEndGame/btnNext");
		// Next at the end of a pack that is still locked stays on the same level and shows how
		// many stars are missing.
		Assert.Equal ("You need 6 more stars to get through this package. Please earn more!", get<Text> ("popupEndGame/txtMessage").text);
		Assert.Equal ("LEVEL 4", get<Text> ("lbLevel").text);
		play (30);
		hint ();
		run ("click popupEndGame/btnNext");
		Assert.StartsWith ("Congratulation! You finished all the packages!", get<Text> ("popupEndGame/txtMessage").text);
	}

	[Fact]
	public void undoRestoresBoardAndWinCount ()
	{
		play (2);
		// Three clicks take arrow_2_3 from (3, 2) through (2, 2) and (1, 2) into its destination,
		// which raises countArrowWin to 1.
		run ("click arrow_2_3", "wait 0.5", "click arrow_2_3", "wait 0.5", "click arrow_2_3", "wait 0.5");
		Assert.Equal (1, GlobalVar.SharedInstance.countArrowWin);
		run ("click btnUndo");
		Assert.Equal (new Vector2 (1, 2), cell ("arrow_2_3"));
		Assert.Equal (0, GlobalVar.SharedInstance.countArrowWin);
		// The second and third undo return the arrow to its start, and the undo button is disabled
		// once there is nothing left to undo.
		run ("click btnUndo", "click btnUndo");
		Assert.Equal (new Vector2 (3, 2), cell ("arrow_2_3"));
		Assert.False (get<Button> ("btnUndo").enabled);
	}

	[Fact]
	public void resetRestartsLevelOnceConfirmed ()
	{
		play (1);
		// The click moves arrow_3_4 from (4, 3) to (3, 3); answering No keeps that move.
		run ("click arrow_3_4", "wait 1.5", "click btnReset", "click popupResetGame/btnNo", "wait 0.5");
		Assert.Equal (new Vector2 (3, 3), cell ("arrow_3_4"));
		run ("click btnReset", "click popupResetGame/btnYes", "wait 1.1");
		Assert.Equal (new Vector2 (4, 3), cell ("arrow_3_4"));
		// After Yes, the timer starts again from zero, so 1.1 seconds reads 01.
		Assert.Equal ("01", get<Text> ("lbTimeS").text);
	}

	[Fact]
	public void hintPaysTenAndWinsWithoutStarsOrAsksForCoins ()
	{
		play (1);
		run ("click btnHint");
		Assert.Equal ("You have 100 coins, Do you want to use 10 coins for HINT?", get<Text> ("popupAlertInfoHint/txt").text);
		run ("click popupAlertInfoHint/btnYes", "wait 30");
		Assert.Equal (90, PlayerPrefs.GetInt ("golds"));
		Assert.NotNull (find ("popupEndGame"));
		Assert.Equal (0, Database.SharedInstance.getLevel (1).star);
		Assert.Equal (1, Database.SharedInstance.getLevel (1).isPlay);

		// 5 coins is below the 10-coin hint price, so the not-enough popup appears instead. After
		// No, play continues and the coins are unchanged.
		GlobalVar.SharedInstance.user.setGolds (5);
		GlobalVar.SharedInstance.user.saveInfoToCache ();
		play (2);
		run ("click btnHint");
		Assert.Equal ("You have 5 coins not enough to use HINT. Do you want to buy more coins ?", get<Text> ("popupAlertNotHint/txt").text);
		run ("click popupAlertNotHint/btnNo", "wait 0.5", "click arrow_2_3", "wait 0.5");
		Assert.Equal (new Vector2 (2, 2), cell ("arrow_2_3"));
		Assert.Equal (5, PlayerPrefs.GetInt ("golds"));
	}

	[Fact]
	public void buyingCoinsIsUnpaidUnlessTheStorePays ()
	{
		play (2);
		GlobalVar.SharedInstance.user.setGolds (5);
		GlobalVar.SharedInstance.user.saveInfoToCache ();
		run ("click btnHint", "click popupAlertNotHint/btnYes", "wait 0.5", "click arrow_2_3", "wait 0.5");
		Assert.Contains ("InAppPurchase: the store shows its purchase screen for coins; 0 bought (unpaid)", log.ToString ());
		Assert.Equal (new Vector2 (2, 2), cell ("arrow_2_3"));
		Assert.Equal (5, PlayerPrefs.GetInt ("golds"));
		// answer decides how many coins the store hands over; with the default 0 the purchase is
		// logged as unpaid. With 50, the player has 5 + 50 = 55 coins, both in PlayerPrefs and on
		// the label. The finally block restores 0 so later tests see an unpaid store again.
		InAppPurchase.answer = product => 50;
		try {
			run ("click btnHint", "click popupAlertNotHint/btnYes", "wait 0.5");
		} finally {
			InAppPurchase.answer = product => 0;
		}
		Assert.Equal (55, PlayerPrefs.GetInt ("golds"));
		Assert.Equal ("55", get<Text> ("txtGolds").text);
	}

	[Fact]
	public void quitAsksThenGoesToLevelsOrResumes ()
	{
		play (1);
		run ("click btnSelectLevel");
		Assert.NotNull (find ("popupQuitGame"));
		// While the quit popup is open, a swipe leaves arrow_3_4 at (4, 3); after No, the same
		// swipe moves it to (3, 3).
		run ("drag -300 0", "wait 0.5");
		Assert.Equal (new Vector2 (4, 3), cell ("arrow_3_4"));
		run ("click popupQuitGame/btnNo", "wait 0.5", "drag -300 0", "wait 0.5");
		Assert.Equal (new Vector2 (3, 3), cell ("arrow_3_4"));
		run ("click btnSelectLevel", "click popupQuitGame/btnYes", "wait 0.5");
		Assert.Equal ("SELECT LEVEL \"Easy\"", get<Text> ("title").text);
	}

	[Fact]
	public void progressCoinsAndPacksSurviveRestart ()
	{
		foreach (int level in new int[] { 1, 2 }) {
			// Three stars on levels 1 and 2 fill package 1's 6 stars, which unlocks the next pack.
			// The two 5-gold rewards give 100 + 5 + 5 = 110, and all of it must still hold after
			// the restart.
			Database.SharedInstance.updateLevel (Database.SharedInstance.getLevel (level), 3, 5);
		}
		restart ();
		run ("wait 3", "click BtnSelectLevel", "wait 1");
		Assert.Equal ("Total: 6/6", get<Text> ("it_0/txtStar").text);
		Assert.Null (find ("it_1/img_lock"));
		Assert.Equal ("110", PlayerPrefs.GetInt ("golds").ToString ());
	}

	[Fact]
	public void everyLevelIsWonByItsHint ()
	{
		for (int level = 1; level <= Database.SharedInstance.countAllLevel (); level++) {
			// Coins are reset to 100 for each level so the hint can always be paid for.
			GlobalVar.SharedInstance.user.setGolds (100);
			GlobalVar.SharedInstance.user.saveInfoToCache ();
			play (level);
			run ("click popupRemindLogin/btnNo", "click btnHint", "click popupAlertInfoHint/btnYes");
			// The test polls once a second, up to 120 seconds, and stops as soon as the end popup
			// exists; the assert message names the level that failed.
			for (int t = 0; t < 120 && find ("popupEndGame") == null; t++) {
				run ("wait 1");
			}
			Assert.True (find ("popupEndGame") != null, "level " + level);
		}
	}

	[Fact]
	public void callsWithNoCallerStillWork ()
	{
		play (1);
		Assert.Equal ("newGame:P= 1 L= 1", Database.SharedInstance.getLog ());
		// map is a private field of PlayGameSreen, so it is read by reflection from the PlayGame
		// object.
		List<List<GameItem>> map = (List<List<GameItem>>)typeof(PlayGameSreen).GetField ("map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (get<PlayGameSreen> ("PlayGame"));
		GlobalVar.SharedInstance.printMap (map);
		Assert.Contains ("aa 11 11 11 1a 11 00", log.ToString ());
		Database.SharedInstance.updateLevel (Database.SharedInstance.getLevel (1), 3, 0);
		// resetAllData clears the 3 stars just stored and package 1's total.
		Database.SharedInstance.resetAllData ();
		Assert.Equal (0, Database.SharedInstance.getLevel (1).star);
		Assert.Equal (0, Database.SharedInstance.getPackage (1).starCurrent);
		Assert.Equal ("help/help_0001", Database.SharedInstance.loadImageHelper ("help", 1).name);
		// Help image 1 exists but help image 7 loads as null.
		Assert.Null (Database.SharedInstance.loadImageHelper ("help", 7));
	}
}
