/*
 * Offers a Facebook login after a completed level and, on success, logs into the game server and
 * syncs local progress. Yes asks the FacebookBox object to log in and waits for the login status
 * event from Messenger. A true status posts a server login whose reply reaches callBackLogin,
 * which stores the user data, posts a sync of golds and levels, and reloads the user info on
 * mainGame. The sync reply or a failed server login hides the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupRemindLogin : MonoBehaviour
{
	//PUBLIC VARIABLERS
	public GameObject content;
	public GameObject btnYes;
	public GameObject btnNo;
	public GameObject mainGame;
	public Text txt;
	bool isProcessing;
    // Use this for initialization
    void Start()
    {
		isProcessing = false;
		addEvent ();
		gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	public void show()
	{
		int golds = GlobalVar.SharedInstance.user.getGolds ();
		txt.text = "You have completed level and " + golds + " coins, you may want to login to save it?";
		this.gameObject.SetActive (true);
		content.gameObject.GetComponent<RectTransform>().transform.localScale = new Vector3(0, 0, 0);
		LeanTween.scale(content.gameObject.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
	}
	public void hide()
	{
		// hide always calls continuesGame, so closing after a sync, after a failed server login or
		// through No returns the player to the game.
		mainGame.GetComponent<PlayGameSreen> ().continuesGame ();
		LeanTween.scale(content.gameObject.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.3f).setOnComplete(()=>{
			this.gameObject.SetActive (false);
		});
	}

	//PRIVATE FUNCTION

	void addEvent()
	{
		btnYes.GetComponent<Button> ().onClick.AddListener (() => onClickButton ("btn_yes"));
		btnNo.GetComponent<Button> ().onClick.AddListener (() => onClickButton ("btn_no"));
	}
	void onClickButton(string btnName)
	{
		Debug.Log ("on lcikc button " + btnName);
		if (btnName.Equals ("btn_yes")) {
			GameObject go_fb_box = GameObject.Find ("FacebookBox");
			if (go_fb_box != null) {
				// The listener is removed before it is added, so repeated Yes presses register the
				// status callback only once.
				Messenger.RemoveListener<bool>(Constants.EVENT_LOGINFB_STATUS, new Callback<bool>(callBackLoginFBStatus));
				Debug.Log("login");

				Messenger.AddListener<bool>(Constants.EVENT_LOGINFB_STATUS, new Callback<bool>(callBackLoginFBStatus));
				go_fb_box.GetComponent<FacebookBox>().login();
			}
		} else if (btnName.Equals ("btn_no")) {
			hide ();
		} 
	}
	//call back func
	void callBackLoginFBStatus(bool status)
	{
		Debug.Log ("callBackLoginFBStatus " + status);
		// The callback unsubscribes itself on the first status, so each login attempt is handled
		// once.
		Messenger.RemoveListener<bool>(Constants.EVENT_LOGINFB_STATUS, new Callback<bool>(callBackLoginFBStatus));

		if (status) {
			GameObject go_server = GameObject.Find ("ServerConnection");
			if (go_server != null) {
				string fb_id = GlobalVar.SharedInstance.user.getFBID ();
				string email = GlobalVar.SharedInstance.user.getEmail ();
				string full_name = GlobalVar.SharedInstance.user.getFullName ();
				Debug.Log (" begin login server "+fb_id+" email "+email+" full_name "+full_name);
				// The reply handler is passed as the string "callBackLogin" together with this
				// GameObject, so that method's name must match this argument.
				go_server.GetComponent<ServerConnection>().postLogin(this.gameObject,"callBackLogin",fb_id,email,full_name);
			}
		}
	}
	//callback login
	void callBackLogin(string data)
	{
		Debug.Log ("callBackLogin");
		// An empty reply does nothing and leaves the popup open.
		if (data != string.Empty) {
			Debug.Log("callBackLogin "+data);
			JSONObject jsonObj = new JSONObject(data);
			if(jsonObj["status"].ToString() == "true")
			{
				GlobalVar.SharedInstance.user.setDataFromServer (jsonObj["data"]);
				//save to cache of local
				GlobalVar.SharedInstance.user.saveInfoToCache();
				//send request to sync data
				GameObject go_server = GameObject.Find ("ServerConnection");
				if (go_server != null) {
					// getUserCache is called before the email, key and golds are read for the sync
					// request.
					GlobalVar.SharedInstance.getUserCache ();
					string email = GlobalVar.SharedInstance.user.getEmail ();
					string secret_key = GlobalVar.SharedInstance.user.getKey();
					int golds = GlobalVar.SharedInstance.user.getGolds();
					string levels = Database.SharedInstance.getListLevels ();
					go_server.GetComponent <ServerConnection> ().postSyncData (this.gameObject, "callBackSyncData", email, secret_key, golds, levels);
				}
				mainGame.GetComponent<PlayGameSreen>().loadInfoUser();
			}
			else
			{
				hide();
			}
		}
	}
	void callBackSyncData(string data)
	{
		// The popup hides whether the sync reply is true, false or empty; a true status only logs.
		if (data != string.Empty) {
			JSONObject jsonObj = new JSONObject(data);
			if(jsonObj["status"].ToString() == "true")
			{
				Debug.Log("data sync completed");
			}
		}
		hide();
	}
}
