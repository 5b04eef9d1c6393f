/*
 * Sends form posts to the server and hands each response to a named method on the caller's
 * GameObject. Awake keeps the first instance across scene loads and destroys any later copy. Each
 * public post method packs its values into a dictionary and starts _postData with a URL from
 * Constants; the callback receives the response text, or an empty string when the request fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerConnection : MonoBehaviour
{

	private static ServerConnection instance;

	void Awake ()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	public void postLogin (GameObject target, string callbackMethod, string fb_id, string email, string name)
	{
		Dictionary<string, string> dataParams = new Dictionary<string, string> ();
		dataParams.Add ("email", email);
		dataParams.Add ("fb_id", fb_id);
		dataParams.Add ("name", name);

		StartCoroutine (_postData (target, callbackMethod, dataParams, Constants.LINK_LOGIN));
	}

	public void postSyncData (GameObject target, string callbackMethod, string email, string key, int golds, string levels)
	{

		System.DateTime epochStart = new System.DateTime (1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		// strTime is the number of seconds since the fixed epoch above, as a double; the same
		// string is both hashed and sent, so the two agree.
		double cur_time = (System.DateTime.UtcNow - epochStart).TotalSeconds;
		string strTime = cur_time.ToString ();

		// The signed string holds an MD5 of levels, not levels itself, followed directly by
		// Constants.KEY_CONNECT_APP; any change to field order or formatting changes sign.
		string strSend = "email=" + email + "&key=" + key + "&golds=" + golds.ToString () + "&levels=" + Util.Md5Sum (levels) + "&ts=" + strTime + Constants.KEY_CONNECT_APP;
		string strSign = Util.Md5Sum (strSend);

		Dictionary<string, string> dataParams = new Dictionary<string, string> ();
		dataParams.Add ("email", email);
		dataParams.Add ("key", key);
		dataParams.Add ("golds", golds.ToString ());
		dataParams.Add ("levels", levels);
		dataParams.Add ("sign", strSign);
		dataParams.Add ("ts", strTime);

		StartCoroutine (_postData (target, callbackMethod, dataParams, Constants.LINK_SYNC_DATA));
	}

	public void postGetData (GameObject target, string callbackMethod, string email, string key)
	{
		Dictionary<string, string> dataParams = new Dictionary<string, string> ();
		dataParams.Add ("email", email);
		dataParams.Add ("key", key);

		StartCoroutine (_postData (target, callbackMethod, dataParams, Constants.LINK_GET_DATA));
	}

	public void postGetIdBanner (GameObject target, string callbackMethod, string version, string device)
	{
		Dictionary<string, string> dataParams = new Dictionary<string, string> ();
		dataParams.Add ("version", version);
		dataParams.Add ("device", device);

		StartCoroutine (_postData (target, callbackMethod, dataParams, Constants.LINK_CHECK_BANNER));
	}

	private IEnumerator _postData (GameObject callbackTarget, string callbackMethod, Dictionary<string, string> data, string url)
	{	
		WWWForm form = new WWWForm ();
		foreach (string key in data.Keys) {
			form.AddField (key, data [key]);
		}
		WWW www = new WWW (url, form);
		// Yielding the WWW suspends the coroutine until the request finishes.
		yield return www;

		try {
			if (www.error == null) {
				callbackTarget.SendMessage (callbackMethod, www.text);
			} else {
				Debug.Log ("WWW Error: " + url + " -- " + www.error);
				callbackTarget.SendMessage (callbackMethod, string.Empty);
			}
		} finally {
			// The request is disposed in finally, so it is released even if the callback throws.
			www.Dispose ();
		}
	}
}
