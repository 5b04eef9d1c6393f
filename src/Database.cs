/*
 * Stores and reads level and pack progress in a local SQLite file, and reads level map and hint
 * text files. Each query opens a fresh SqliteDatabase on the same file, so no connection is kept
 * between calls. Finishing a level goes through updateLevel, which writes the level row, sums the
 * pack's stars again to recompute its unlock flag, then adds coins to the shared user and caches
 * them. getListLevels writes every pack and level as one JSON array, and updateAllData writes back
 * an array of the same shape. Map and hint file paths are chosen per platform, and on Android the
 * files are first copied out of the APK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Messages;

public class Database
{
	private string filePathDatabase;
	/// <summary>
	/// Holds level_1 to level_30, filled once in SharedInstance; on Android only these map files
	/// are copied out of the APK.
	/// </summary>
	private List<string> filesLevelNeeded;
	private List<string> filesHintNeeded;

    /// <summary>
    /// Created on first access to SharedInstance and reused after that.
    /// </summary>
    private static Database instance = null;

    public static Database SharedInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new Database();
                // Relative file name handed to a new SqliteDatabase every time a query runs.
                instance.filePathDatabase = "level_map.sqlite";

                instance.filesLevelNeeded = new List<string>();
                instance.filesHintNeeded = new List<string>();

                for (int i = 1; i <= 30; i++)
                {
                    instance.filesLevelNeeded.Add("level_" + i.ToString());
                    instance.filesHintNeeded.Add("hint_" + i.ToString());
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Counts every row of np_level across all packs; returns 0 when the query gives no table or no
    /// columns.
    /// </summary>
    public int countAllLevel()
    {
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);
        
        String sqlQuery = "SELECT id, name, star, is_play, package_id FROM np_level";
        DataTable dataTable = sqlDB.ExecuteQuery(sqlQuery);
        
        if (dataTable != null && dataTable.Columns.Count > 0)
        {
            return dataTable.Rows.Count;
        }

        return 0;
    }

    /// <summary>
    /// Returns one pack's levels ordered by id, or an empty list when none match. Each item takes
    /// its pack id from the argument, not from the package_id column, which is selected but never
    /// read.
    /// </summary>
    public List<DBItemLevel> getListLevel(int packageID = 0)
    {
        List<DBItemLevel> lstLevel = new List<DBItemLevel>();
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);

        String sqlQuery = "SELECT id, name, star, is_play, package_id FROM np_level WHERE package_id = " + packageID.ToString() + " ORDER BY id ASC";
        DataTable dataTable = sqlDB.ExecuteQuery(sqlQuery);
        
        if (dataTable != null && dataTable.Columns.Count > 0)
        {
            for (int i = 0; i < dataTable.Rows.Count; ++i)
            {
                // Columns are read by position, so the order in the SELECT must match these casts.
                int id = (int)dataTable.Rows[i][dataTable.Columns[0]];
                string name = (string)dataTable.Rows[i][dataTable.Columns[1]];
                int star = (int)dataTable.Rows[i][dataTable.Columns[2]];
                int isPlay = (int)dataTable.Rows[i][dataTable.Columns[3]];

                DBItemLevel level = new DBItemLevel(id, name, star, isPlay, packageID);
                lstLevel.Add(level);
            }
        }
        
        return lstLevel;
    }

    /// <summary>
    /// Returns the level with id levelID, or null when no row matches; if several rows matched, the last
    /// one would win.
    /// </summary>
    public DBItemLevel getLevel(int levelID)
    {
        DBItemLevel level = null;
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);

        String sqlQuery = "SELECT id, name, star, is_play, package_id FROM np_level WHERE id = " + levelID.ToString();
        DataTable dataTable = sqlDB.ExecuteQuery(sqlQuery);

        if (dataTable != null && dataTable.Columns.Count > 0)
        {
            for (int i = 0; i < dataTable.Rows.Count; ++i)
            {
                int id = (int)dataTable.Rows[i][dataTable.Columns[0]];
                string name = (string)dataTable.Rows[i][dataTable.Columns[1]];
                int star = (int)dataTable.Rows[i][dataTable.Columns[2]];
                int isPlay = (int)dataTable.Rows[i][dataTable.Columns[3]];
                int packageID = (int)dataTable.Rows[i][dataTable.Columns[4]];

                level = new DBItemLevel(id, name, star, isPlay, packageID);
            }
        }

        return level;
    }

    /// <summary>
    /// Writes only when the new star count is at least the stored one. Replaying a 3-star level for
    /// 2 stars changes nothing and pays no coins, while an equal score rewrites the row and pays
    /// again. The pack total is recomputed after the level row is written, so it includes the new
    /// stars.
    /// </summary>
    public void updateLevel(DBItemLevel level, int star, int coins)
    {
        if (level.star <= star)
        {
            SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);
            String sqlQuery = "UPDATE np_level SET star = " + star + ", is_play = 1 WHERE id = " + level.id.ToString();
            sqlDB.ExecuteNonQuery(sqlQuery);
            this.updateLog("In query:= " + sqlQuery);
            this.updateStarForPackage(level.idPackage);
            this.updateCoinsForUser(coins);
        }
    }

    public void updateCoinsForUser(int coins)
    {
        GlobalVar.SharedInstance.user.setGolds(GlobalVar.SharedInstance.user.getGolds() + coins);
        GlobalVar.SharedInstance.user.saveInfoToCache();
    }

    /// <summary>
    /// Sets a pack's star_current to the sum of its levels' stars, and sets is_unlock to 1 once
    /// that sum reaches star_unlock, else to 0. Example: star_unlock 10 with level stars 3, 3, 2, 2
    /// sums to 10 and unlocks the pack; 3, 3, 2, 1 sums to 9 and writes 0. Expects the pack row to
    /// exist, since getPackage returns null otherwise.
    /// </summary>
    private void updateStarForPackage(int packageID)
    {
        DBItemPackage package = this.getPackage(packageID);
        List<DBItemLevel> lstLevel = this.getListLevel(packageID);
        int sum = 0;
        int isUnlock = 0;

        for(int i = 0; i < lstLevel.Count; ++i)
        {
            sum += lstLevel[i].star;
        }

        if (sum >= package.starUnlock)
        {
            isUnlock = 1;
        }

        Debug.Log("Update star for package " + sum + " " + package.starUnlock);


        String sqlQuery = "";
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);

        sqlQuery = "UPDATE np_package SET star_current = " + sum.ToString() + ", is_unlock = " + isUnlock.ToString() + " WHERE id = " + packageID.ToString();
        sqlDB.ExecuteNonQuery(sqlQuery);
    }

    /// <summary>
    /// Lists every pack ordered by id, or an empty list when the query gives no columns.
    /// </summary>
    public List<DBItemPackage> getListPackage()
    {
        List<DBItemPackage> lstPackage = new List<DBItemPackage>();
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);

        String sqlQuery = "SELECT id, title, name, star_unlock, star_current, is_unlock FROM np_package ORDER BY id ASC";
        DataTable dataTable = sqlDB.ExecuteQuery(sqlQuery);

        if (dataTable != null && dataTable.Columns.Count > 0)
        {
            for (int i = 0; i < dataTable.Rows.Count; ++i)
            {
                int id = (int)dataTable.Rows[i][dataTable.Columns[0]];
                string title = (string)dataTable.Rows[i][dataTable.Columns[1]];
                string name = (string)dataTable.Rows[i][dataTable.Columns[2]];
                int starUnlock = (int)dataTable.Rows[i][dataTable.Columns[3]];
                int starCurrent = (int)dataTable.Rows[i][dataTable.Columns[4]];
                int isUnlock = (int)dataTable.Rows[i][dataTable.Columns[5]];

                DBItemPackage package = new DBItemPackage(id, title, name, starUnlock, starCurrent, isUnlock);
                lstPackage.Add(package);
            }
        }

        return lstPackage;
    }

    /// <summary>
    /// Returns the pack with the given id, or null when no row matches.
    /// </summary>
    public DBItemPackage getPackage(int packageID)
    {
        DBItemPackage package = null;
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);

        String sqlQuery = "SELECT id, title, name, star_unlock, star_current, is_unlock FROM np_package WHERE id = " + packageID.ToString();
        DataTable dataTable = sqlDB.ExecuteQuery(sqlQuery);

        if (dataTable != null && dataTable.Columns.Count > 0)
        {
            for (int i = 0; i < dataTable.Rows.Count; ++i)
            {
                int id = (int)dataTable.Rows[i][dataTable.Columns[0]];
                string title = (string)dataTable.Rows[i][dataTable.Columns[1]];
                string name = (string)dataTable.Rows[i][dataTable.Columns[2]];
                int starUnlock = (int)dataTable.Rows[i][dataTable.Columns[3]];
                int starCurrent = (int)dataTable.Rows[i][dataTable.Columns[4]];
                int isUnlock = (int)dataTable.Rows[i][dataTable.Columns[5]];

                package = new DBItemPackage(id, title, name, starUnlock, starCurrent, isUnlock);
            }
        }

        return package;
    }

	/// <summary>
	/// Reads file level_<levelID> and returns one list per non-empty line, holding that line's cells split
	/// on '|'. A line "a|b|c" becomes ["a","b","c"]. Cells stay as untrimmed strings.
	/// </summary>
	public List<List<string>> loadLevelMap(int levelID) {
		List<List<string>> result = new List<List<string>>();

		string fileName = "level_" + levelID.ToString();

		//Iphone
		string filepath = "";
		// On iOS the streamed assets live under the app's Raw folder.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			filepath = Application.dataPath + "/Raw" + "/";
		}
		//Android
		else if(Application.platform == RuntimePlatform.Android) {
			// On Android the StreamingAssets sit inside the APK and cannot be opened with
			// StreamReader. So every listed level file is copied once into temporaryCachePath, and
			// files already there are kept.
			filepath = Application.temporaryCachePath + "/";
			foreach(string file in this.filesLevelNeeded)
			{
				if(!File.Exists(filepath + file) )
				{
					WWW unpack = new WWW("jar:file://" + Application.dataPath + "!/assets/" + file);
	                // Spins on the request without yielding, which blocks the calling frame until
	                // the read finishes.
	                while (!unpack.isDone) { }
	                if (!string.IsNullOrEmpty(unpack.error)) 
	                {
	                    Debug.Log("Error unpacking 'jar:file://" + Application.dataPath + "!/assets/" + file  + "'");
	                    filepath = string.Empty;
						break;
	                }
	                File.WriteAllBytes(filepath + file, unpack.bytes);
	            }
			}
		}
		//Other OS
		else {
			filepath = Application.dataPath + "/StreamingAssets/";
		}

		Debug.Log("Level: " + filepath + fileName);
		StreamReader theReader = new StreamReader(filepath + fileName);

		string s = string.Empty;
		while (s != null) {
			s = theReader.ReadLine();

			// Blank lines are skipped, so they add no row.
			if(s != string.Empty && s != null) {
				string[] row = s.Split("|"[0]);
				int i;

				List<string> r = new List<string>();
				for(i = 0; i < row.Length; ++i) {
					r.Add(row[i]);
				}

				result.Add(r);
			}
		}
		theReader.Close();

		Debug.Log(result);
		Debug.Log("Level==================");

		return result;
	}

	/// <summary>
	/// Chooses the path the same way as loadLevelMap, but for hint_<levelID>. Returns every space-separated
	/// token of every non-empty line in one flat list: lines "1 2" and "3" give ["1","2","3"]. Two
	/// spaces in a row give an empty token, because Split keeps empty entries.
	/// </summary>
	public List<string> loadHintLevel(int levelID) {
		List<string> hintsAdd = new List<string>();
		string fileName = "hint_" + levelID.ToString();

		//Iphone
		string filepath = "";
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			filepath = Application.dataPath + "/Raw" + "/";
		}
		//Android
		else if(Application.platform == RuntimePlatform.Android) {
			filepath = Application.temporaryCachePath + "/";
			foreach(string file in this.filesHintNeeded)
			{
				if(!File.Exists(filepath + file) )
				{
					WWW unpack = new WWW("jar:file://" + Application.dataPath + "!/assets/" + file);
					while (!unpack.isDone) { }
					if (!string.IsNullOrEmpty(unpack.error)) 
					{
						Debug.Log("Error unpacking 'jar:file://" + Application.dataPath + "!/assets/" + file  + "'");
						filepath = string.Empty;
						break;
					}
					File.WriteAllBytes(filepath + file, unpack.bytes);
				}
			}
		}
		//Other OS
		else {
			filepath = Application.dataPath + "/StreamingAssets/";
		}

		Debug.Log("Hint: " + filepath + fileName);
		StreamReader theReader = new StreamReader(filepath + fileName);

		string s = string.Empty;
		while (s != null) {
			s = theReader.ReadLine();

			if(s != string.Empty && s != null) {
				string[] row = s.Split(" "[0]);

				for(int i = 0; i < row.Length; ++i) {
					hintsAdd.Add(row[i]);
				}
			}
		}
		theReader.Close();

		Debug.Log(hintsAdd);
		Debug.Log("Hint==================");

		return hintsAdd;
	}

    /// <summary>
    /// Zeroes the stars and play flags of all levels and sets every pack's total to 0 and its
    /// unlock flag to 0; the user's coins are not touched.
    /// </summary>
    public void resetAllData()
    {
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);

        String sqlQuery = "UPDATE np_level SET star = 0, is_play = 0";
        sqlDB.ExecuteNonQuery(sqlQuery);

        sqlQuery = "UPDATE np_package SET star_current = 0, is_unlock = 0";
        sqlDB.ExecuteNonQuery(sqlQuery);
    }

    /// <summary>
    /// Builds a JSON array of packs by hand, with each pack's levels nested, e.g.
    /// [{"id":1,"star_unlock":0,"star_current":5,"is_unlock":1,"levels":[{"id":1,"star":3,"is_play":1}]}].
    /// A comma goes after every item except the last index; with no packs the result is "[]".
    /// </summary>
    public string getListLevels()
    {
        string result = "[";

        List<DBItemPackage> lstPackage = this.getListPackage();
        for(int i = 0; i < lstPackage.Count; ++i)
        {
            result += "{";
            result += "\"id\":" + lstPackage[i].id.ToString() + ",";
            result += "\"star_unlock\":" + lstPackage[i].starUnlock.ToString() + ",";
            result += "\"star_current\":" + lstPackage[i].starCurrent.ToString() + ",";
            result += "\"is_unlock\":" + lstPackage[i].isUnlock.ToString() + ",";
            result += "\"levels\":[";
            List<DBItemLevel> lstLevel = this.getListLevel(lstPackage[i].id);
            for(int j = 0; j < lstLevel.Count; ++j)
            {
                result += "{";
                result += "\"id\":" + lstLevel[j].id.ToString() + ",";
                result += "\"star\":" + lstLevel[j].star.ToString() + ",";
                result += "\"is_play\":" + lstLevel[j].isPlay.ToString();
                if(j == lstLevel.Count - 1) {
                    result += "}";
                } else {
                    result += "},";
                }
            }

            result += "]";

            if(i == lstPackage.Count - 1) {
                result += "}";
            } else {
                result += "},";
            }
        }

        result += "]";

        return result;
    }

    /// <summary>
    /// Applies an array shaped like the getListLevels output: each pack row is overwritten, then
    /// each of its levels. Rows are only updated, never inserted, so ids missing from the database
    /// change nothing.
    /// </summary>
    public void updateAllData(JSONObject data)
    {
        for (int i = 0; i < data.Count; ++i)
        {
            JSONObject package = data[i];
            this.updatePackage(package);
            JSONObject levels = package["levels"];
            if (levels.Count > 0)
            {
                for (int j = 0; j < levels.Count; ++j)
                {
                    this.updateDataLevel(levels[j]);
                }
            }
        }
    }

    /// <summary>
    /// Overwrites star_current, star_unlock and is_unlock from the JSON, each turned into an
    /// integer by toSqlNumber first.
    /// </summary>
    private void updatePackage(JSONObject package)
    {
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);
        String id = this.toSqlNumber(package["id"]);
        String star_current = this.toSqlNumber(package["star_current"]);
        String star_unlock = this.toSqlNumber(package["star_unlock"]);
        String is_unlock = this.toSqlNumber(package["is_unlock"]);

        string sqlQuery = "UPDATE np_package SET star_current = " + star_current + ", "
                    + "star_unlock = " + star_unlock + ", "
                    + "is_unlock = " + is_unlock + " WHERE id = " + id;
        sqlDB.ExecuteNonQuery(sqlQuery);
    }

    private void updateDataLevel(JSONObject level)
    {
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);
        String id = this.toSqlNumber(level["id"]);
        String star = this.toSqlNumber(level["star"]);
        String is_play = this.toSqlNumber(level["is_play"]);

        string sqlQuery = "UPDATE np_level SET star = " + star + ", is_play = " + is_play + " WHERE id = " + id;
        sqlDB.ExecuteNonQuery(sqlQuery);
    }

    /// <summary>
    /// Strips double quotes from the value's text and parses it as an integer, so both 3 and "3"
    /// give "3". Any text that does not parse becomes "0".
    /// </summary>
    private string toSqlNumber(JSONObject value)
    {
        int number = 0;
        int.TryParse(GlobalVar.SharedInstance.removeString(value.ToString()), out number);
        return number.ToString();
    }

    /// <summary>
    /// Loads a Texture2D from Resources at folder/folder_NNNN. For folder "help" and i = 7 the path
    /// is help/help_0007. Returns null when no such resource exists.
    /// </summary>
    public Texture2D loadImageHelper(string folder, int i)
    {
        string path = folder + "/" + folder + "_" + this.getNameHelpVideo(i);
        return Resources.Load(path, typeof(Texture2D)) as Texture2D;
    }

    /// <summary>
    /// Left-pads i with zeros to four digits: 7 gives 0007, 42 gives 0042 and 123 gives 0123.
    /// Values of 1000 and above come out with five digits.
    /// </summary>
    private string getNameHelpVideo(int i)
    {
        if (i < 10)
        {
            return "000" + i.ToString();
        }
        else if (i < 100)
        {
            return "00" + i.ToString();
        }
        else
        {
            return "0" + i.ToString();
        }
    }
    
    /// <summary>
    /// Keeps the latest log line in row 1 of np_log, where getLog reads it.
    /// </summary>
    public void updateLog(string log) {
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);
        sqlDB.ExecuteNonQuery("UPDATE np_log SET log = @p0 WHERE id = 1", log);
    }

    /// <summary>
    /// Returns the log text of row 1 in np_log, or an empty string when that row is absent.
    /// </summary>
    public string getLog()
    {
        string log = string.Empty;
        SqliteDatabase sqlDB = new SqliteDatabase(this.filePathDatabase);
        
        String sqlQuery = "SELECT id, log FROM np_log WHERE id = 1";
        DataTable dataTable = sqlDB.ExecuteQuery(sqlQuery);
        
        if (dataTable != null && dataTable.Columns.Count > 0)
        {
            for (int i = 0; i < dataTable.Rows.Count; ++i)
            {
                log = (string)dataTable.Rows[i][dataTable.Columns[1]];
            }
        }

        return log;
    }
}
