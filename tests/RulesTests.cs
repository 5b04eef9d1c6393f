/*
 * Unit tests for the board rules in GameItem and for helpers in GlobalVar, Database and UserInfo.
 * They use boards built in memory rather than loaded levels. board fills the shared map and
 * mapCombo fields from row strings, move advances one arrow and keeps map pointing at the board
 * nextMove returns, and assertAt checks both the arrow's own position and the grid cell. Because
 * move and assertAt read those fields, each board test calls board first. GlobalVar, Database and
 * PlayerPrefs are shared, so counters such as countArrowWin are compared with their value before
 * the step rather than with a fixed number.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
	/// <summary>
	/// A row of seven "00" cells, which board turns into border items: a full wall.
	/// </summary>
	const string B = "00|00|00|00|00|00|00";
	/// <summary>
	/// Border cells at both ends and five "11" cells between them, which board leaves null: an open
	/// row between side walls.
	/// </summary>
	const string E = "00|11|11|11|11|11|00";

	/// <summary>
	/// Holds borders, arrows and destinations; empty cells are null.
	/// </summary>
	List<List<GameItem>> map;
	/// <summary>
	/// A grid parallel to map that holds combo items; cells without a combo are null.
	/// </summary>
	List<List<GameItem>> mapCombo;

	// Builds map and mapCombo from rows written as in the level files, as PlayGameSreen.GenerateItem does.
	List<List<GameItem>> board (params string[] rows)
	{
		// Cells are split on '|', and one cell may stack two codes with '-': "i11-1b" puts a combo
		// in mapCombo and an arrow in map at the same position. A new GameObject is made for every
		// code, "11" included. If a cell stacks two codes of the same kind, the later one wins.
		map = new List<List<GameItem>> ();
		mapCombo = new List<List<GameItem>> ();
		for (int i = 0; i < rows.Length; i++) {
			string[] cells = rows [i].Split ('|');
			map.Add (new List<GameItem> ());
			mapCombo.Add (new List<GameItem> ());
			for (int j = 0; j < cells.Length; j++) {
				GameItem item = null, combo = null;
				foreach (string t in cells [j].Split ('-')) {
					GameObject go = new GameObject (t);
					if (t == "00") {
						item = new GameItem (go, i, j, "border", "0");
					} else if (t == "11") {
					} else if ("1234".Contains (t [0])) {
						GameObject bg = new GameObject ("bg");
						bg.transform.SetParent (go.transform);
						new GameObject ("image").transform.SetParent (bg.transform);
						item = new GameItem (go, i, j, "arrow", t.Substring (1, 1));
						item.arrowType = "abcd".Substring (t [0] - '1', 1);
					} else if (t [0] == t [1]) {
						item = new GameItem (go, i, j, "destination", t.Substring (1, 1));
						item.destinationType = t;
					} else {
						// Combo codes get their door letter from this table, with "a" as the
						// default: t6 gets "a" and t8 gets "c". Codes that start with 'i' keep two
						// characters as comboType and take the third as groupID, so "i21" becomes
						// type "i2" in group 1.
						string door = t == "t11" ? "c" : t == "t7" ? "b" : t == "t8" ? "c" : t == "t9" ? "d" : "a";
						combo = new GameItem (go, i, j, "combo", door);
						combo.comboType = t [0] == 'i' ? t.Substring (0, 2) : t;
						if (t [0] == 'i') {
							combo.groupID = t [2] - '0';
						}
					}
				}
				map [i].Add (item);
				mapCombo [i].Add (combo);
			}
		}
		return map;
	}

	void move (GameItem arrow)
	{
		// nextMove returns the board to use next and may change items in mapCombo, such as a
		// gate's isActive.
		map = arrow.nextMove (map, mapCombo, arrow.direction);
	}

	void assertAt (GameItem arrow, int row, int col, string direction)
	{
		Assert.Equal (row, arrow.row);
		Assert.Equal (col, arrow.col);
		Assert.Equal (direction, arrow.direction);
		// Same checks identity, so the item's own row and column and the grid cannot disagree.
		Assert.Same (arrow, map [row] [col]);
	}

	// GameItem: the board rules

	[Fact]
	public void arrowStepsIntoAnEmptyCell ()
	{
		// An arrow with direction c moves one column right and leaves its old cell null.
		board (B, E, "00|11|11|1c|11|11|00", E, E, E, B);
		GameItem arrow = map [2] [3];
		move (arrow);
		assertAt (arrow, 2, 4, "c");
		Assert.Null (map [2] [3]);
	}

	[Fact]
	public void borderBlocksAnArrow ()
	{
		board (B, E, "00|11|11|11|11|1c|00", E, E, E, B);
		GameItem arrow = map [2] [5];
		move (arrow);
		assertAt (arrow, 2, 5, "c");
	}

	[Fact]
	public void moveOffTheBoardLeavesTheArrow ()
	{
		// Row 0 has a gap at column 0. An arrow with direction a at column 0 would leave the grid,
		// so it stays, and the gap stays empty.
		board ("11|00|00|00|00|00|00", E, "1a|11|11|11|11|11|00", E, E, E, B);
		GameItem arrow = map [2] [0];
		move (arrow);
		assertAt (arrow, 2, 0, "a");
		Assert.Null (map [0] [0]);
	}

	[Fact]
	public void arrowPushesTheArrowAhead ()
	{
		// The pushed arrow moves one cell the pusher's way and keeps its own direction b.
		board (B, E, E, "00|11|1c|2b|11|11|00", E, E, B);
		GameItem pusher = map [3] [2], pushed = map [3] [3];
		move (pusher);
		assertAt (pusher, 3, 3, "c");
		assertAt (pushed, 3, 4, "b");
	}

	[Fact]
	public void arrowStaysWhenTheArrowAheadCannotMove ()
	{
		// The arrow ahead is against the border, so neither arrow moves.
		board (B, E, E, "00|11|11|11|1c|2b|00", E, E, B);
		GameItem pusher = map [3] [4], pushed = map [3] [5];
		move (pusher);
		assertAt (pusher, 3, 4, "c");
		assertAt (pushed, 3, 5, "b");
	}

	[Fact]
	public void arrowEntersADestinationOfItsKind ()
	{
		// Arrow code 1 has type a, so it may enter the "aa" destination, and the shared win
		// counter rises by one.
		board (B, E, "aa|1a|11|11|11|11|00", E, E, E, B);
		GameItem arrow = map [2] [1];
		int won = GlobalVar.SharedInstance.countArrowWin;
		move (arrow);
		assertAt (arrow, 2, 0, "a");
		Assert.True (arrow.checkIsFinished ());
		Assert.Equal (won + 1, GlobalVar.SharedInstance.countArrowWin);
	}

	[Fact]
	public void arrowRefusesADestinationOfAnotherKind ()
	{
		// Code 2 gives type b, which the "aa" destination turns away.
		board (B, E, "aa|2a|11|11|11|11|00", E, E, E, B);
		GameItem arrow = map [2] [1];
		int won = GlobalVar.SharedInstance.countArrowWin;
		move (arrow);
		assertAt (arrow, 2, 1, "a");
		Assert.False (arrow.checkIsFinished ());
		Assert.Equal (won, GlobalVar.SharedInstance.countArrowWin);
	}

	[Theory]
	[InlineData ("00|11|1c|t1|11|11|00", 3, 3, "d")]
	[InlineData ("00|11|1c|t2|11|11|00", 3, 3, "b")]
	[InlineData ("00|11|1c|t5|11|11|00", 3, 3, "a")]
	[InlineData ("00|11|1c|t3|11|11|00", 4, 3, "c")]
	[InlineData ("00|11|1c|t10|11|11|00", 3, 4, "c")]
	[InlineData ("00|11|1c|t11|11|11|00", 2, 3, "c")]
	[InlineData ("00|11|11|t4|1a|11|00", 3, 2, "a")]
	public void comboTurnsOrSlidesTheArrow (string row3, int row, int col, string direction)
	{
		board (B, E, E, row3, E, E, B);
		GameItem arrow = map [3].Find (it => it != null && it.type == "arrow");
		move (arrow);
		assertAt (arrow, row, col, direction);
	}

	[Fact]
	public void pushComboMovesNoWall ()
	{
		// t3 would send the arrow down into the border at (4, 3); the border is not pushed, so the
		// arrow does not move at all.
		board (B, E, E, "00|11|1c|t3|11|11|00", "00|11|11|00|11|11|00", E, B);
		GameItem arrow = map [3] [2];
		move (arrow);
		assertAt (arrow, 3, 2, "c");
		Assert.Equal ("border", map [4] [3].type);
		Assert.Null (map [5] [3]);
	}

	[Fact]
	public void upwardPushReachesRowZero ()
	{
		// t11 lifts the arrow into the open gap in row 0, which shows row 0 is within reach.
		board ("00|00|00|11|00|00|00", "00|11|11|t11|1a|11|00", E, E, E, E, B);
		GameItem arrow = map [1] [4];
		move (arrow);
		assertAt (arrow, 0, 3, "a");
	}

	// Through the open side the arrow comes out of the other door at once; from the back it comes
	// out in front of the other door; from any other side the door is a plain cell.
	[Theory]
	[InlineData ("00|11|t6|1a|11|11|00", 4, 4, "c")]
	[InlineData ("00|11|t6-1c|11|11|11|00", 4, 3, "a")]
	[InlineData ("00|1c|t6|11|11|11|00", 2, 2, "c")]
	public void doorSendsTheArrowToTheOtherDoor (string row2, int row, int col, string direction)
	{
		// The other door is the t8 at (4, 4).
		board (B, E, row2, E, "00|11|11|11|t8|11|00", E, B);
		GameItem arrow = map [2].Find (it => it != null && it.type == "arrow");
		move (arrow);
		assertAt (arrow, row, col, direction);
	}

	[Fact]
	public void activeGateBlocksAnArrow ()
	{
		// In these cells i1 codes act as plates and i2 codes as gates, as the test names say. The
		// gate at (3, 4) is in group 1, whose plate at (1, 1) is uncovered, so the gate stays
		// active and blocks the arrow.
		board (B, "00|i11|11|11|11|11|00", E, "00|11|11|11|i21|1a|00", E, E, B);
		GameItem arrow = map [3] [5];
		move (arrow);
		assertAt (arrow, 3, 5, "a");
		Assert.True (mapCombo [3] [4].isActive);
	}

	[Fact]
	public void gateOpensWhenEveryPlateOfItsGroupIsCovered ()
	{
		// Group 1 has plates at (1, 1), already covered, and at (3, 2). Covering (3, 2) opens the
		// gate; the i12 plate at (4, 1) is in group 2 and does not count.
		board (B, "00|i11-1b|11|11|11|11|00", E, "00|1c|i11|11|i21|1a|00", "00|i12|11|11|11|11|00", E, B);
		GameItem onPlate = map [3] [1], throughGate = map [3] [5];
		move (onPlate);
		assertAt (onPlate, 3, 2, "c");
		Assert.False (mapCombo [3] [4].isActive);
		move (throughGate);
		assertAt (throughGate, 3, 4, "a");
	}

	[Fact]
	public void gateClosesWhenAnArrowLeavesAPlate ()
	{
		board (B, "00|i11-1b|11|11|11|11|00", E, "00|11|i11-1c|11|i21|11|00", E, E, B);
		GameItem gate = mapCombo [3] [4], arrow = map [3] [2];
		// The gate is forced open first, so the test shows that uncovering a plate closes it
		// again.
		gate.isActive = false;
		move (arrow);
		assertAt (arrow, 3, 3, "c");
		Assert.True (gate.isActive);
	}

	[Fact]
	public void resetPositionRestoresWhatMapUndoSaved ()
	{
		board (B, E, E, "00|11|1c|t1|11|11|00", E, E, B);
		GameItem arrow = map [3] [2];
		// The snapshot must be taken before the move. After map is swapped back to it,
		// resetPosition undoes both the step and the t1 turn.
		MapUndo undo = new MapUndo (map);
		move (arrow);
		assertAt (arrow, 3, 3, "d");
		map = undo.map;
		arrow.resetPosition ();
		assertAt (arrow, 3, 2, "c");
	}

	// GlobalVar

	[Theory]
	[InlineData (1, 15, 20, 30)]
	[InlineData (2, 20, 25, 35)]
	[InlineData (3, 30, 35, 45)]
	[InlineData (4, 40, 50, 60)]
	[InlineData (5, 50, 60, 70)]
	[InlineData (0, 15, 20, 30)]
	public void starsFromTimerFollowThePackLimits (int pack, int three, int two, int one)
	{
		// For each pack, a time at the three-star limit gives 3 stars, and each limit plus one
		// drops a star. For pack 2: 20 gives 3, 21 gives 2, 25 gives 2, 26 gives 1, 35 gives 1 and
		// 36 gives 0. Pack 0 uses pack 1's limits.
		GlobalVar g = GlobalVar.SharedInstance;
		Assert.Equal (3, g.getStarFromTimer (three, pack));
		Assert.Equal (2, g.getStarFromTimer (three + 1, pack));
		Assert.Equal (2, g.getStarFromTimer (two, pack));
		Assert.Equal (1, g.getStarFromTimer (two + 1, pack));
		Assert.Equal (1, g.getStarFromTimer (one, pack));
		Assert.Equal (0, g.getStarFromTimer (one + 1, pack));
	}

	[Fact]
	public void compareTwoListsSeesOnlyTheTypeInEachCell ()
	{
		GlobalVar g = GlobalVar.SharedInstance;
		List<List<GameItem>> one = board (B, E, "00|1c|11|11|11|11|00", E, E, E, B);
		// Arrows of different kind and direction still compare equal; a moved arrow or an extra
		// border does not.
		Assert.True (g.CompareTwoLists (one, board (B, E, "00|2a|11|11|11|11|00", E, E, E, B)));
		Assert.False (g.CompareTwoLists (one, board (B, E, "00|11|1c|11|11|11|00", E, E, E, B)));
		Assert.False (g.CompareTwoLists (one, board (B, E, "00|00|11|11|11|11|00", E, E, E, B)));
	}

	[Fact]
	public void comboReversalIsTheOtherDoor ()
	{
		GlobalVar g = GlobalVar.SharedInstance;
		// t6 at (2, 2) and t9 at (4, 4) each return the other; t1 is never taken as a partner.
		// Without t9 the result is null.
		board (B, E, "00|11|t6|t1|11|11|00", E, "00|11|11|11|t9|11|00", E, B);
		Assert.Same (mapCombo [4] [4], g.getComboReversal (mapCombo [2] [2], mapCombo));
		Assert.Same (mapCombo [2] [2], g.getComboReversal (mapCombo [4] [4], mapCombo));
		board (B, E, "00|11|t6|t1|11|11|00", E, E, E, B);
		Assert.Null (g.getComboReversal (mapCombo [2] [2], mapCombo));
	}

	// Database

	[Fact]
	public void updateLevelKeepsABetterScoreOnlyAndPaysForIt ()
	{
		Database db = Database.SharedInstance;
		int golds = GlobalVar.SharedInstance.user.getGolds ();
		// updateLevel stores a better star count, marks the level played and pays the golds into
		// both the user and PlayerPrefs. A worse score of 1 changes neither the stars nor the
		// golds.
		db.updateLevel (db.getLevel (1), 2, 5);
		Assert.Equal (2, db.getLevel (1).star);
		Assert.Equal (1, db.getLevel (1).isPlay);
		Assert.Equal (golds + 5, GlobalVar.SharedInstance.user.getGolds ());
		Assert.Equal (golds + 5, PlayerPrefs.GetInt ("golds"));
		db.updateLevel (db.getLevel (1), 1, 5);
		Assert.Equal (2, db.getLevel (1).star);
		Assert.Equal (golds + 5, GlobalVar.SharedInstance.user.getGolds ());
	}

	[Fact]
	public void updateLevelUnlocksThePackWhenItsStarsReachTheLimit ()
	{
		Database db = Database.SharedInstance;
		Assert.Equal (6, db.getPackage (1).starUnlock);
		// Package 1 needs 6 stars: 3 leaves it locked, and 3 + 3 reaches the limit and sets
		// isUnlock.
		db.updateLevel (db.getLevel (1), 3, 0);
		Assert.Equal (3, db.getPackage (1).starCurrent);
		Assert.Equal (0, db.getPackage (1).isUnlock);
		db.updateLevel (db.getLevel (2), 3, 0);
		Assert.Equal (6, db.getPackage (1).starCurrent);
		Assert.Equal (1, db.getPackage (1).isUnlock);
	}

	[Fact]
	public void getListLevelsHoldsEveryPackWithItsLevels ()
	{
		Database db = Database.SharedInstance;
		using JsonDocument doc = JsonDocument.Parse (db.getListLevels ());
		JsonElement packs = doc.RootElement;
		Assert.Equal (5, packs.GetArrayLength ());
		int levels = 0;
		foreach (JsonElement pack in packs.EnumerateArray ()) {
			DBItemPackage row = db.getPackage (pack.GetProperty ("id").GetInt32 ());
			Assert.Equal (row.starUnlock, pack.GetProperty ("star_unlock").GetInt32 ());
			Assert.Equal (row.starCurrent, pack.GetProperty ("star_current").GetInt32 ());
			Assert.Equal (row.isUnlock, pack.GetProperty ("is_unlock").GetInt32 ());
			foreach (JsonElement level in pack.GetProperty ("levels").EnumerateArray ()) {
				DBItemLevel dbLevel = db.getLevel (level.GetProperty ("id").GetInt32 ());
				Assert.Equal (row.id, dbLevel.idPackage);
				Assert.Equal (dbLevel.star, level.GetProperty ("star").GetInt32 ());
				Assert.Equal (dbLevel.isPlay, level.GetProperty ("is_play").GetInt32 ());
				levels++;
			}
		}
		Assert.Equal (30, levels);
		Assert.Equal (30, db.countAllLevel ());
	}

	[Fact]
	public void updateAllDataRestoresWhatGetListLevelsWrote ()
	{
		Database db = Database.SharedInstance;
		db.updateLevel (db.getLevel (3), 2, 0);
		string json = db.getListLevels ();
		db.resetAllData ();
		Assert.Equal (0, db.getLevel (3).star);
		// Feeding the JSON back restores level 3's stars and played flag, and package 1's total of
		// 2.
		db.updateAllData (new JSONObject (json));
		Assert.Equal (2, db.getLevel (3).star);
		Assert.Equal (1, db.getLevel (3).isPlay);
		Assert.Equal (2, db.getPackage (1).starCurrent);
	}

	[Fact]
	public void updateAllDataReadsQuotedNumbers ()
	{
		Database db = Database.SharedInstance;
		// Every number is a quoted string here, and updateAllData still reads them as integers.
		db.updateAllData (new JSONObject ("[{\"id\":\"2\",\"star_unlock\":\"7\",\"star_current\":\"3\",\"is_unlock\":\"1\","
			+ "\"levels\":[{\"id\":\"5\",\"star\":\"3\",\"is_play\":\"1\"}]}]"));
		Assert.Equal (7, db.getPackage (2).starUnlock);
		Assert.Equal (3, db.getPackage (2).starCurrent);
		Assert.Equal (1, db.getPackage (2).isUnlock);
		Assert.Equal (3, db.getLevel (5).star);
		Assert.Equal (1, db.getLevel (5).isPlay);
	}

	string[] assetLines (string name)
	{
		// Blank lines are dropped so that line indexes match the parsed rows and steps.
		return File.ReadAllLines (Path.Combine (Application.dataPath, "StreamingAssets", name)).Where (l => l != "").ToArray ();
	}

	[Fact]
	public void levelMapIsSevenRowsOfSevenCells ()
	{
		List<List<string>> rows = Database.SharedInstance.loadLevelMap (1);
		string[] lines = assetLines ("level_1");
		Assert.Equal (7, rows.Count);
		for (int i = 0; i < rows.Count; i++) {
			Assert.Equal (7, rows [i].Count);
			// Each parsed row has seven cells and joins back with '|' into the file line.
			Assert.Equal (lines [i], string.Join ("|", rows [i]));
		}
	}

	[Fact]
	public void hintIsTheFilesStepsInOneList ()
	{
		List<string> steps = Database.SharedInstance.loadHintLevel (1);
		Assert.NotEmpty (steps);
		// Each step is a digit 1-4, optionally followed by any one character and a number that may
		// have a decimal part. Joining both sides with spaces matches whether a file line holds
		// one step or several.
		Assert.All (steps, s => Assert.Matches ("^[1-4](.[0-9]+(\\.[0-9]+)?)?$", s));
		Assert.Equal (string.Join (" ", assetLines ("hint_1")), string.Join (" ", steps));
	}

	// UserInfo

	[Fact]
	public void setDataFromCacheNeedsTheIdKey ()
	{
		PlayerPrefs.DeleteKey ("id");
		PlayerPrefs.SetInt ("golds", 7);
		PlayerPrefs.SetString ("name", "Ann Lee");
		UserInfo user = new UserInfo ();
		// Without an "id" key the cache is ignored: id stays -1 and golds stay 100, even though 7
		// golds were saved.
		user.setDataFromCache ();
		Assert.Equal (-1, user.getID ());
		Assert.Equal (100, user.getGolds ());
		PlayerPrefs.SetInt ("id", 12);
		user.setDataFromCache ();
		Assert.Equal (12, user.getID ());
		Assert.Equal (7, user.getGolds ());
		Assert.Equal ("Ann Lee", user.getFullName ());
	}

	[Fact]
	public void clearInfoSavesAGuest ()
	{
		UserInfo user = new UserInfo ();
		user.setDataFromServer (new JSONObject ("{\"id\":12,\"fb_id\":\"1001\",\"name\":\"Ann Lee\",\"email\":\"ann@example.com\",\"key\":\"k1\"}"));
		user.setGolds (250);
		user.saveInfoToCache ();
		// clearInfo saves a guest: the stored id is 0 and the key still exists, so a later
		// setDataFromCache will load this guest.
		user.clearInfo ();
		Assert.Equal (0, user.getID ());
		Assert.Equal (100, user.getGolds ());
		Assert.Equal ("", user.getKey ());
		Assert.Equal (0, PlayerPrefs.GetInt ("id"));
		Assert.True (PlayerPrefs.HasKey ("id"));
		Assert.Equal (100, PlayerPrefs.GetInt ("golds"));
		Assert.Equal ("Guest", PlayerPrefs.GetString ("name"));
		Assert.Equal ("", PlayerPrefs.GetString ("email"));
	}

	[Fact]
	public void setDataFromFBBuildsAnEmailFromTheId ()
	{
		UserInfo user = new UserInfo ();
		user.setDataFromFB (new Dictionary<string, object> { { "id", "1001" }, { "name", "Ann Lee" } });
		Assert.Equal ("1001", user.getFBID ());
		// With no email in the FB data, the email is built from the FB id.
		Assert.Equal ("1001@facebook.com", user.getEmail ());
	}

	[Fact]
	public void serverValuesLoseTheirQuotes ()
	{
		UserInfo user = new UserInfo ();
		user.setDataFromServer (new JSONObject ("{\"id\":\"12\",\"fb_id\":\"1001\",\"name\":\"Ann Lee\",\"email\":\"ann@example.com\",\"key\":\"k1\"}"));
		// Server values arrive quoted, and the quotes are stripped before the id and golds are
		// parsed.
		user.setGoldsString ("\"250\"");
		Assert.Equal (12, user.getID ());
		Assert.Equal ("1001", user.getFBID ());
		Assert.Equal ("Ann Lee", user.getFullName ());
		Assert.Equal ("ann@example.com", user.getEmail ());
		Assert.Equal ("k1", user.getKey ());
		Assert.Equal (250, user.getGolds ());
	}
}
