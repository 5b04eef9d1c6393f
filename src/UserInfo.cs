/*
 * Keeps the player's identity, login key and coin count, filled from a social login profile, a
 * server reply or PlayerPrefs. Values reach PlayerPrefs only when saveInfoToCache is called.
 * setDataFromCache reads them back only when the "id" key exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserInfo
{

    private int id;
    private string fb_id;
    private string full_name;
    private string email;
    private string key;
    private int golds;

    /// <summary>
    /// Starts as a guest with id -1 and 100 golds.
    /// </summary>
    public UserInfo()
    {
        this.id = -1;
        this.fb_id = string.Empty;
        this.full_name = "Guest";
        this.golds = 100;
        this.email = string.Empty;
        this.key = string.Empty;
    }

    /// <summary>
    /// Needs id and name in the profile; when no email is shared, one is built from the id.
    /// </summary>
    public void setDataFromFB(Dictionary<string, object> profile)
    {
        this.fb_id = profile ["id"].ToString();
        this.full_name = profile ["name"].ToString();
        if (profile.ContainsKey("email"))
        {
            this.email = profile ["email"].ToString();
        }
        else
        {
            this.email = this.fb_id + "@facebook.com";
        }
    }

    public void setDataFromCache()
    {
        if (PlayerPrefs.HasKey("id"))
        {
            this.id = PlayerPrefs.GetInt("id");
            this.fb_id = PlayerPrefs.GetString("fb_id");
            this.full_name = PlayerPrefs.GetString("name");
            this.golds = PlayerPrefs.GetInt("golds");
            this.email = PlayerPrefs.GetString("email");
            this.key = PlayerPrefs.GetString("key");
        }
    }

    public void saveInfoToCache()
    {
        PlayerPrefs.SetString("name", this.full_name);
        PlayerPrefs.SetString("fb_id", this.fb_id);
        PlayerPrefs.SetString("email", this.email);
        PlayerPrefs.SetString("key", this.key);
        PlayerPrefs.SetInt("id", this.id);
        PlayerPrefs.SetInt("golds", this.golds);
    }

    /// <summary>
    /// Leaves golds unchanged, since coins arrive separately through setGoldsString. An id that
    /// does not parse becomes 0.
    /// </summary>
    public void setDataFromServer(JSONObject data)
    {
        int.TryParse(GlobalVar.SharedInstance.removeString(data["id"].ToString()), out this.id);
        this.fb_id = GlobalVar.SharedInstance.removeString(data["fb_id"].ToString());
        this.full_name = GlobalVar.SharedInstance.removeString(data["name"].ToString());
        this.email = GlobalVar.SharedInstance.removeString(data["email"].ToString());
        this.key = GlobalVar.SharedInstance.removeString(data["key"].ToString());
    }

    /// <summary>
    /// Deletes the cached keys, resets to a guest with id 0 and 100 golds, then saves that guest,
    /// so the cache holds an id key again afterwards.
    /// </summary>
    public void clearInfo()
    {
        PlayerPrefs.DeleteKey("name");
        PlayerPrefs.DeleteKey("fb_id");
        PlayerPrefs.DeleteKey("email");
        PlayerPrefs.DeleteKey("key");
        PlayerPrefs.DeleteKey("id");
        PlayerPrefs.DeleteKey("golds");
        this.id = 0;
        this.fb_id = string.Empty;
        this.full_name = "Guest";
        this.golds = 100;
        this.email = string.Empty;
        this.key = string.Empty;

        this.saveInfoToCache();
    }

    public int getID()
    {
        return this.id;
    }

    public string getFBID()
    {
        return this.fb_id;
    }

    public string getFullName()
    {
        return this.full_name;
    }

    public int getGolds()
    {
        return this.golds;
    }

    public void setGolds(int g)
    {
        this.golds = g;
    }

    /// <summary>
    /// Strips quotes before parsing; text that does not parse sets golds to 0.
    /// </summary>
    public void setGoldsString(string g)
    {
        int.TryParse(GlobalVar.SharedInstance.removeString(g), out this.golds);
    }

    public string getEmail()
    {
        return this.email;
    }

    public string getKey()
    {
        return this.key;
    }

    /// <summary>
    /// Logs the key as *** when it is set, so its value is never printed.
    /// </summary>
    public void printCurrentCache()
    {
        Debug.Log("User current cache id = " + this.id + "\nname = " + this.full_name + "\nemail = " + this.email + "\ngold = " + this.golds + "\nkey = " + (string.IsNullOrEmpty(this.key) ? string.Empty : "***"));
    }
}
