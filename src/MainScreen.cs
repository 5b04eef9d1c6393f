/*
 * Runs the main menu: it records screen sizes for other scenes, plays the intro tweens, wires up
 * the menu buttons and keeps the login button's icon in step with the cached Facebook state. Login
 * is a chain of callbacks: the FacebookBox status event leads to a server login, and that reply
 * stores the user and then fetches coins and levels. At start, a user with both a Facebook id and
 * a key pushes local coins and levels to the server; if the server refuses, its own copy is
 * fetched instead.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MainScreen : MonoBehaviour {
	public Transform logo;
	public Transform footer;
	public GameObject menuHolder;
	public GameObject BtnSelectLevel;
	public GameObject BtnHowToPlay;
	public GameObject BtnMoreGames;
	public GameObject BtnLogin;
	public Sprite img_login;
	public Sprite img_logout;

	// Use this for initialization
	void Start () {
		//Calculate screen (world) width and height
		float screenHeight = Camera.main.orthographicSize * 2.0f;
		// World size of the orthographic view: height is twice orthographicSize and width follows
		// the aspect ratio, e.g. size 5 on a 1080x1920 screen gives 10 by 5.625.
		float screenWidth = screenHeight / Screen.height * Screen.width;

		GlobalVar.SharedInstance.screenWidth = screenWidth;
		GlobalVar.SharedInstance.screenHeight = screenHeight;

		// Ratio to a 640-pixel-wide reference layout, e.g. 1.6875 on a 1080-pixel-wide screen;
		// MoreGame uses it to scale its web view margin.
		GlobalVar.SharedInstance.scaleX = Screen.width / 640f;
		this.init ();
		this.addEventButton ();
		getStatusLogin ();

		// The logo and footer move after one second and the menu buttons appear after two, so the
		// buttons enter once the one-second logo tween has ended.
		Invoke ("startAnimation", 1f);
		Invoke ("showMenu", 2f);
		Database.SharedInstance.updateLog ("Start Game");
		// When FacebookBox exists, getStatusLogin above has just reloaded the user cache, so the
		// sync uses the last saved user.
		postSyncData ();
	}

	void getStatusLogin () {
		GameObject box = GameObject.Find("FacebookBox");
		if (box != null) {			
			bool status = box.GetComponent<FacebookBox>().getStatusLogin();
			Debug.Log ("status " + status);
			// Shows the logout icon when FacebookBox reports a cached Facebook id, or when the
			// user holds both an id and a server key; without a FacebookBox the icon is left
			// unchanged.
			if (status || (GlobalVar.SharedInstance.user.getFBID() != string.Empty && GlobalVar.SharedInstance.user.getKey() != string.Empty)) {
				BtnLogin.gameObject.transform.FindChild("Image").GetComponent<Image>().sprite = img_logout;
			} else {
				BtnLogin.gameObject.transform.FindChild("Image").GetComponent<Image>().sprite = img_login;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

	}

	void init () {
		menuHolder.SetActive(false);
	}

	void startAnimation () {
		// Screen.height / 4 is integer division done before the multiply, e.g. 1920 gives 480 * 3
		// = 1440.
		Vector3 posEnd = new Vector3(logo.transform.position.x, Screen.height / 4 * 3, logo.transform.position.z);
		logo.DOMove (posEnd, 1f).SetEase (Ease.InOutBack);

		Vector3 posFooterEnd = new Vector3(footer.transform.position.x, -24f, footer.transform.position.z);
		footer.DOMove (posFooterEnd, 1f).SetEase (Ease.InOutBack);
	}

	void showMenu() {
		//load quang cao
		GameObject objBannerAdmob = GameObject.Find("BannerAdmob");
		if (objBannerAdmob != null) {
			objBannerAdmob.GetComponent<BannerAdmob>().loadUnitID();
			objBannerAdmob.GetComponent<BannerAdmob>().stopBanner();

		}
		
		menuHolder.SetActive(true);

		// Each button's laid-out position is kept as the target, then the button is dropped to y
		// -110 and tweened back; delays of 0.2, 0.4, 0.8 and 1 second stagger the entrance.
		Vector3 posSelectLevelEnd = BtnSelectLevel.transform.position;
		BtnSelectLevel.transform.position = new Vector3(BtnSelectLevel.transform.position.x, -110f, BtnSelectLevel.transform.position.z);
		BtnSelectLevel.transform.DOMove (posSelectLevelEnd, 1f).SetEase(Ease.OutBack).SetDelay(0.2f);

		Vector3 posHowToPlayEnd = BtnHowToPlay.transform.position;
		BtnHowToPlay.transform.position = new Vector3(BtnHowToPlay.transform.position.x, -110f, BtnHowToPlay.transform.position.z);
		BtnHowToPlay.transform.DOMove (posHowToPlayEnd, 1f).SetEase(Ease.OutBack).SetDelay(0.4f);

		Vector3 posBtnLoginEnd = BtnLogin.transform.position;
		BtnLogin.transform.position = new Vector3(BtnLogin.transform.position.x, -110f, BtnLogin.transform.position.z);
		BtnLogin.transform.DOMove (posBtnLoginEnd, 1f).SetEase(Ease.OutBack).SetDelay(0.8f);

		Vector3 posMoreGameEnd = BtnMoreGames.transform.position;
		BtnMoreGames.transform.position = new Vector3(BtnMoreGames.transform.position.x, -110f, BtnMoreGames.transform.position.z);
		BtnMoreGames.transform.DOMove (posMoreGameEnd, 1f).SetEase(Ease.OutBack).SetDelay(1f);
	}

	void addEventButton() {
		BtnLogin.GetComponent<Button>().onClick.AddListener(() => onClickButton("btn_login") );
		BtnSelectLevel.GetComponent<Button>().onClick.AddListener(() => onClickButton("select_level") );
		BtnHowToPlay.GetComponent<Button>().onClick.AddListener(() => onClickButton("how_to_play") );
		BtnMoreGames.GetComponent<Button>().onClick.AddListener(() => onClickButton("more_game") );
	}
	
	void onClickButton(string btnName) {
		Color fadeColor = new Color32(49, 56, 66, 1);
		if (btnName.Equals("select_level")) {
			AutoFade.LoadLevel("SelectPackage",0.3f,0.3f,fadeColor);
		} else if (btnName.Equals("how_to_play")) {
			AutoFade.LoadLevel("HowToPlay",0.2f,0.2f,fadeColor);
		} else if (btnName.Equals("more_game")) {
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				Application.OpenURL ("http://catalog.example");
            } else {
				AutoFade.LoadLevel("MoreGame",0.2f,0.2f,fadeColor);
			}
		} else if (btnName.Equals("btn_login")) {
			GameObject facebookBox = GameObject.Find("FacebookBox");
			if (facebookBox != null) {
				// Removing first keeps at most one registration, so repeated taps on login never
				// deliver the status event to callBackLoginFBStatus twice.
				Messenger.RemoveListener<bool>(Constants.EVENT_LOGINFB_STATUS, callBackLoginFBStatus);
				bool status = facebookBox.GetComponent<FacebookBox>().getStatusLogin();
				if (status) {
					Debug.Log("logout");
					facebookBox.GetComponent<FacebookBox>().logout();
					// The listener was just removed, so the status broadcast from logout is not
					// handled here; the icon is refreshed directly once clearUser has emptied the
					// user.
					GlobalVar.SharedInstance.clearUser();
					getStatusLogin ();
				} else {
					Debug.Log("login");
					Messenger.AddListener<bool>(Constants.EVENT_LOGINFB_STATUS, callBackLoginFBStatus);
					facebookBox.GetComponent<FacebookBox>().login();
				}
			}
		}
	}

	void callBackLoginFBStatus(bool status) {
		Debug.Log ("callBackLoginFBStatus " + status);
		getStatusLogin ();
		if (status) {
			GameObject objServerConnection = GameObject.Find("ServerConnection");
			if (objServerConnection != null) {
				string idFB = GlobalVar.SharedInstance.user.getFBID();
				string email = GlobalVar.SharedInstance.user.getEmail();
				string fullname = GlobalVar.SharedInstance.user.getFullName();
				// The reply is routed back to this object by the method name given as a string, so
				// callBackLogin must keep that name.
				objServerConnection.GetComponent<ServerConnection>().postLogin(this.gameObject, "callBackLogin", idFB, email, fullname);
			}
		}
	}
	void callBackLogin(string data) {
		Debug.Log ("callBackLogin");
		if (data != string.Empty) {
			JSONObject result = new JSONObject(data);
			// Only a status of true stores the server's user data; email and key are then read
			// from the updated user to request coins and levels.
			if (result["status"].ToString() == "true") {
				GlobalVar.SharedInstance.user.setDataFromServer(result["data"]);
				GlobalVar.SharedInstance.user.saveInfoToCache();
				GameObject objServerConnection = GameObject.Find("ServerConnection");
				if (objServerConnection != null) {
					string email = GlobalVar.SharedInstance.user.getEmail();
					string key = GlobalVar.SharedInstance.user.getKey();
					objServerConnection.GetComponent<ServerConnection>().postGetData(this.gameObject, "callBackGetData", email, key);
				}
			}
		}
	}

	void callBackGetData(string data) {
		if (data != string.Empty) {
			Debug.Log ("callBackGetData " + data);
			JSONObject result = new JSONObject(data);
			if (result["status"].ToString() == "true") {
				// Coins are overwritten from the server value on every successful reply, while
				// levels are passed on only when the server sent a non-null value.
				GlobalVar.SharedInstance.user.setGoldsString(result["data"]["golds"].ToString());
				GlobalVar.SharedInstance.user.saveInfoToCache();
				if (result["data"]["levels"].type != JSONObject.Type.NULL ) { 
					Database.SharedInstance.updateAllData(result["data"]["levels"]);	
				}

			}
		}
	}

	void postSyncData () {
		GameObject objServerConnection = GameObject.Find("ServerConnection");
		string idFB = GlobalVar.SharedInstance.user.getFBID();
		string key = GlobalVar.SharedInstance.user.getKey();
		string email = GlobalVar.SharedInstance.user.getEmail();
		int golds = GlobalVar.SharedInstance.user.getGolds();
		string levels = Database.SharedInstance.getListLevels();
		if (objServerConnection != null){
			Debug.Log ("postSyncData ");
			GlobalVar.SharedInstance.user.printCurrentCache();
			// Sync needs both a Facebook id and a server key, so a user signed in to Facebook but
			// not yet to the server sends nothing.
			if (idFB != string.Empty && key != string.Empty) {
				Debug.Log ("There is user, begin sync");
				objServerConnection.GetComponent<ServerConnection>().postSyncData(this.gameObject, "callBackSyncData", email, key, golds, levels);
			}
		}
	}

	void callBackSyncData (string data) {
		if (data != string.Empty) {
			JSONObject result = new JSONObject(data);
			// A status of false makes the server's data win: coins and levels are requested and
			// handed to callBackGetData.
			if (result["status"].ToString() == "false") {
				this.getLevelDataFromServer();
			}
		}
	}

	void getLevelDataFromServer ()
	{
		GameObject objServerConnection = GameObject.Find("ServerConnection");
		string email = GlobalVar.SharedInstance.user.getEmail();
		string key = GlobalVar.SharedInstance.user.getKey();
		// Both email and key must be non-empty, since the request is authorized with that pair.
		if (objServerConnection != null && email != string.Empty && key != string.Empty){
			objServerConnection.GetComponent<ServerConnection>().postGetData(this.gameObject, "callBackGetData", email, key);
		}
	}
}
