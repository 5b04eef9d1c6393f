/*
 * Shows the more-games page in a web view created at runtime, with a back button below it that
 * fades back to the Main scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MoreGame : MonoBehaviour {
	public GameObject webHolder;
	public GameObject btnBack;
	private WebViewObject webViewObject;
	private static Action<string> webViewCallback;
	private string url = "http://catalog.example";

	// Use this for initialization
	void Start () {
		addEvent ();
		GameObject objBannerAdmob = GameObject.Find("BannerAdmob");
		if (objBannerAdmob != null) {
			objBannerAdmob.GetComponent<BannerAdmob>().stopBanner();
		}

		webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
		webViewObject.gameObject.AddComponent<RectTransform>();
		webViewObject.Init((msg) => 
		{
			if (msg == "clicked") {
				Debug.Log ("hogehogehogehoge");
			}
		});
		webViewObject.LoadURL(url);
		webViewObject.SetVisibility(true);
		// After the page loads, any click in it calls back into Unity with the message clicked,
		// which the Init handler above receives.
		webViewObject.EvaluateJS(
				"window.addEventListener('load', function() {" +
                "   window.addEventListener('click', function() {" +
                "       Unity.call('clicked');" +
                "   }, false);" +
                "}, false);");
		
		// Bottom margin of 82 reference pixels scaled to the screen, e.g. a scaleX of 1.6875 gives
		// 138.375, rounded up to 139, so the page leaves that strip uncovered.
		webViewObject.SetMargins(0, 0, 0, Mathf.CeilToInt(82 * GlobalVar.SharedInstance.scaleX));
		webViewObject.transform.SetParent(webHolder.transform);
		webViewObject.gameObject.layer = 2;
		btnBack.layer = 1;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void addEvent () {
		btnBack.GetComponent<Button>().onClick.AddListener(() => onBack() );
	}

	/// <summary>
	/// Hides the holder and the web view before the fade starts, then loads Main.
	/// </summary>
	void onBack () {
		webHolder.SetActive (false);
		webViewObject.SetVisibility (false);
		Color fadeColor = new Color32(49, 56, 66, 1);
		AutoFade.LoadLevel("Main",0.2f,0.2f,fadeColor);
	}
}
