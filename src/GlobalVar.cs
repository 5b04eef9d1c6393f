/*
 * Holds game-wide state in a singleton created on first use: screen size, the selected pack and
 * level, an undo history and the current user. It also has helpers for map grids, which are lists
 * of rows of GameItem where null marks an empty cell. Other helpers map direction codes to
 * rotation angles, strip quotes from values before parsing, and turn a finish time into a star
 * count per pack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalVar
{
    private static GlobalVar instance = null;
    public GlobalVar()
    {
        
    }
    
    /// <summary>
    /// On first access this starts the user as a new guest UserInfo and the undo list as empty,
    /// with screen size 0 and no pack or level selected.
    /// </summary>
    public static GlobalVar SharedInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new GlobalVar();
                
                instance.screenWidth = 0;
                instance.screenHeight = 0;
                instance.levelSelected = null;
                
                instance.countArrowWin = 0;

                instance.mapUndo = new List<MapUndo>();

                instance.user = new UserInfo();

                instance.packageSelected = null;
                instance.levelSelected = null;
            }
            
            return instance;
        }
    }
    
    //The screen resolution
    public float screenWidth;
    public float  screenHeight;
    
    //Ratio
    public float scaleX;
    
    //The level selected
    public DBItemLevel levelSelected;
    public DBItemPackage packageSelected;

    public int countArrowWin;

    public List<MapUndo> mapUndo;

    public UserInfo user;


    //Function
    public bool CompareTwoLists(List<List<GameItem>> list1, List<List<GameItem>> list2)
    {
        // Treats two grids as equal when every cell is empty in both or holds items of the same
        // type; directions and subtypes are not compared. It walks list1's shape, so list2 needs
        // at least as many rows and cells or indexing throws.
        for (int i = 0; i < list1.Count; ++i)
        {
            for (int j = 0; j < list1[i].Count; ++j)
            {
                GameItem item1 = list1[i][j];
                GameItem item2 = list2[i][j];

                if(item1 != null && item2 == null)
                {
                    return false;
                }
                else if (item1 == null && item2 != null)
                {
                    return false;
                }
                else if (item1 != null && item2 != null && item1.type != item2.type)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Copies the row lists so rows can change independently, but the cells point at the same
    /// GameItem objects, so editing an item changes it in both grids.
    /// </summary>
    public List<List<GameItem>> DuplicateLists(List<List<GameItem>> list) {
        List<List<GameItem>> result = new List<List<GameItem>>();

        for (int i = 0; i < list.Count; ++i)
        {
            List<GameItem> row = new List<GameItem>();

            for (int j = 0; j < list[i].Count; ++j)
            {
                row.Add(list[i][j]);
            }

            result.Add(row);
        }

        return result;
    }

    /// <summary>
    /// Searches the grid for an item whose comboType is t6, t7, t8 or t9 and which is not the given
    /// combo, and returns one such item, or null when there is none.
    /// </summary>
    public GameItem getComboReversal(GameItem combo, List<List<GameItem>> mapCombo)
    {
        GameItem result = null;
        

        for (int i = 0; i < mapCombo.Count; ++i)
        {
            for (int j = 0; j < mapCombo[i].Count; ++j)
            {
                GameItem item = mapCombo[i][j];

                if (item != null && (item.comboType == "t6" || item.comboType == "t7" || item.comboType == "t8" || item.comboType == "t9"))
                {
                    if (item != combo)
                    {
                        result = item;
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Logs each row as a line of codes: arrows as a digit for arrowType a to d followed by the
    /// direction, combos as their comboType, borders as 00, destinations as their destinationType
    /// and empty cells as 11.
    /// </summary>
    public void printMap(List<List<GameItem>> map)
    {
        int i = 0;
        int j = 0;
        string res = string.Empty;
        Debug.Log("==================BEGIN MAP=================");
        for (i = 0; i < map.Count; ++i)
        {
            res += i.ToString() + " + " + j.ToString() + "=> ";
            j = 0;
            for (j = 0; j < map[i].Count; ++j)
            {
                GameItem item = map[i][j];

                if (item != null) {
                    if (item.type == "arrow")
                    {
                        if (item.arrowType == "a")
                        {
                            res += "1" + item.direction + " ";
                        }
                        else if (item.arrowType == "b")
                        {
                            res += "2" + item.direction + " ";
                        }
                        else if (item.arrowType == "c")
                        {
                            res += "3" + item.direction + " ";
                        }
                        else if (item.arrowType == "d")
                        {
                            res += "4" + item.direction + " ";
                        }
                    }
                    else if (item.type == "combo")
                    {
                        res += item.comboType + " ";
                    }
                    else if (item.type == "border")
                    {
                        res += "00 ";
                    }
                    else if (item.type == "destination")
                    {
                        res += item.destinationType + " ";
                    }
                }
                else
                {
                    res += "11 ";
                }
            }
            Debug.Log(res);
            res = string.Empty;
        }
        Debug.Log("==================END MAP=================");
    }

    /// <summary>
    /// Maps direction a, b, c and d to 0, 270, 180 and 90 degrees; any other code gives -1.
    /// </summary>
    public int getRotation(string direction)
    {
        int theta = -1;
        if (direction == "a")
        {
            theta = 0;
        }
        else if (direction == "b")
        {
            theta = 270;
        }
        else if (direction == "c")
        {
            theta = 180;
        }
        else if (direction == "d")
        {
            theta = 90;
        }

        return theta;
    }
    
    public void getUserCache()
    {
        this.user.setDataFromCache();
    }
    
    public void clearUser() 
    {
        this.user.clearInfo();
    }

    /// <summary>
    /// Removes every double quote; used on values taken from JSON text before they are parsed or
    /// stored.
    /// </summary>
    public string removeString(string str) {
        return str.Replace("\"", string.Empty);
    }
    
    /// <summary>
    /// Gives 3, 2, 1 or 0 stars by checking time against three rising limits for the pack, and a
    /// time above the last limit gives 0. Pack 2 uses 20, 25 and 35, so a time of 23 gives 2 stars
    /// and 36 gives 0. Packs other than 1 to 5 use pack 1's limits of 15, 20 and 30.
    /// </summary>
    public int getStarFromTimer(int time, int package)
    {
        int star = 0;

        if(package == 1) {
            if (time <= 15)
            {
                star = 3;
            }
            else if (time <= 20)
            {
                star = 2;
            }
            else if (time <= 30)
            {
                star = 1;
            }
        } else if(package == 2) {
            if (time <= 20)
            {
                star = 3;
            }
            else if (time <= 25)
            {
                star = 2;
            }
            else if (time <= 35)
            {
                star = 1;
            }
        } else if(package == 3) {
            if (time <= 30)
            {
                star = 3;
            }
            else if (time <= 35)
            {
                star = 2;
            }
            else if (time <= 45)
            {
                star = 1;
            }
        } else if(package == 4) {
            if (time <= 40)
            {
                star = 3;
            }
            else if (time <= 50)
            {
                star = 2;
            }
            else if (time <= 60)
            {
                star = 1;
            }
        } else if(package == 5) {
            if (time <= 50)
            {
                star = 3;
            }
            else if (time <= 60)
            {
                star = 2;
            }
            else if (time <= 70)
            {
                star = 1;
            }
        } else {
            if (time <= 15)
            {
                star = 3;
            }
            else if (time <= 20)
            {
                star = 2;
            }
            else if (time <= 30)
            {
                star = 1;
            }
        }

        return star;
    }
}
