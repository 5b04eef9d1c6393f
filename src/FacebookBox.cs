/*
 * Wraps the Facebook SDK in one object that persists across scenes: it initializes the SDK, runs
 * login and logout, and reads the signed-in state from the cached user in GlobalVar. A login goes
 * from login through LoginCallBack to a profile query, and the reply is stored in the user cache.
 * onCheckStatusLogin then broadcasts EVENT_LOGINFB_STATUS for screens such as MainScreen. Profile
 * pictures are fetched by a coroutine and handed out through the EVENT_GET_AVATAR message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using DG.Tweening;

public class FacebookBox : MonoBehaviour {
	#region singleton
	private static FacebookBox instance = null;

	/// <summary>
	/// The first instance keeps itself across scene loads and initializes the SDK only once; any
	/// later copy, such as one placed in a reloaded scene, destroys itself.
	/// </summary>
	private void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
			if (!FB.IsInitialized) {
				FB.Init(InitCallback, OnHideUnity);
			} else {
				FB.ActivateApp();
			}
		} else {
			Destroy(this.gameObject);
		}

	}
	#endregion

	//Get user info
	private static Dictionary<string, object> profile = null;
	private string meQueryString = "/me?fields=id,name,email";
	private int countQueryFailed = 0;

	private void InitCallback()
	{
		if (FB.IsInitialized) {
			FB.ActivateApp();
		} else {
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	/// <summary>
	/// Reports logged in when the reloaded user cache holds a non-empty Facebook id; the live SDK
	/// session is not consulted.
	/// </summary>
	public bool getStatusLogin() {
		GlobalVar.SharedInstance.getUserCache();
		string idFB = GlobalVar.SharedInstance.user.getFBID();
		GlobalVar.SharedInstance.user.printCurrentCache();
		if (idFB != string.Empty) {
			return true;
		}
		return false;
	}

	#region Login functions
	public void login() {
		var perms = new List<string>(){"public_profile", "email", "user_friends"};

		FB.LogInWithReadPermissions (perms, LoginCallBack);
		// The SDK login is asynchronous, so this runs before LoginCallBack has any result.
		Debug.Log ("After Login");
	}

	public void logout() {
		if (FB.IsLoggedIn) {
			FB.LogOut ();
		}
		GlobalVar.SharedInstance.clearUser();
		onCheckStatusLogin ();
	}
	#endregion

	#region Avatar funtion
	public void loadAvatar() {
		GlobalVar.SharedInstance.getUserCache();
		string idFB = GlobalVar.SharedInstance.user.getFBID();
		Debug.Log("loadAvatar");
		// Nothing is requested without a cached Facebook id, and the picture is requested at 128
		// by 128.
		if (idFB != string.Empty) {
			string urlAVT = "http://graph.facebook.com/" + idFB + "/picture?width=128&height=128";
			Debug.Log(urlAVT);
			StartCoroutine(LoadPictureEnumerator(urlAVT, avatarCallback));
		}		
	}

	private void avatarCallback(Texture texture) {
		Debug.Log("avatarCallback");
		Messenger.Broadcast<Texture>(Constants.EVENT_GET_AVATAR, texture);
	}
	#endregion

	#region Facebook API function
	private void SetInit()
	{
		Util.Log("SetInit");
	}

	private void OnHideUnity(bool isGameShown)
	{
		Util.Log("OnHideUnity");
	}

	private void LoginCallBack (ILoginResult result) {
		if (FB.IsLoggedIn) {
			AccessToken aToken = AccessToken.CurrentAccessToken;
			//print permissions
			foreach (string perm in aToken.Permissions) {
				Debug.Log(perm);
			}
			Debug.Log("result access token received");
			countQueryFailed = 0;
			FB.API(meQueryString, HttpMethod.GET, APICallback);
		} else {
			Debug.Log("User cancelled login");
		}
	}

	private void APICallback(IGraphResult result) {
		Util.Log("APICallback");
		if(result.Error != null) {
			Util.LogError("APICallback " + result.Error);
			// A failed profile query is sent again with the same fields, at most three times a
			// login, so the cache is only written after a successful reply.
			if (countQueryFailed++ < 3) {
				FB.API(meQueryString, HttpMethod.GET, APICallback);
			}
			return;
		}

		//print raw data
		Debug.Log("result.RawResult " + result.RawResult);

		profile = Util.DeserializeJSONProfile(result.RawResult);
		GlobalVar.SharedInstance.user.setDataFromFB(profile);
		GlobalVar.SharedInstance.user.saveInfoToCache();
		onCheckStatusLogin();
	}
		
	/// <summary>
	/// A cached id counts as logged in even when the SDK has no session, so this reports false only
	/// once the cached id is already empty.
	/// </summary>
	private void onCheckStatusLogin() {
		GlobalVar.SharedInstance.getUserCache();
		string idFB = GlobalVar.SharedInstance.user.getFBID();
		if (idFB != string.Empty) {
			OnLoggedIn();
		} else if (FB.IsLoggedIn) {
			Util.Log("Already logged in");
			OnLoggedIn();
        } else {
			Util.Log("SetInit FALSE");
			onNotLogin();
		}
	}
	
	private void OnLoggedIn() {
		Messenger.Broadcast<bool>(Constants.EVENT_LOGINFB_STATUS, true);
	}

	private void onNotLogin() {
		Messenger.Broadcast<bool>(Constants.EVENT_LOGINFB_STATUS, false);
	}
	#endregion

	#region API Call
	IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
	{
		Util.Log(url);
		WWW www = new WWW(url);
		yield return www;
		callback(www.error == null ? www.texture : null);
		www.Dispose();
	}
	#endregion

	void OnApplicationQuit() {
		instance = null;
	}
}
