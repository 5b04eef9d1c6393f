/*
 * Shows the end-of-level result. show stores the unlock state, writes the earned coins and scales
 * the panel in after a half-second delay. It then pops in as many star images as the star argument
 * asks for, and the last tween ends with a check that may show an interstitial ad. The buttons
 * share one handler for share, back to Main, replay and next; next is gated by the stored unlock
 * value. hide resumes the game and stops the interstitial.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupEndGame : MonoBehaviour
{
	//PUBLIC VARIABLERS
	public GameObject content;
	public GameObject btnShareFB;
	public GameObject btnMenu;
	public GameObject btnReplay;
	public GameObject btnNext;
	public GameObject mainGame;
	public Text txtGold;
	public Text txtMessage;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;

	/// <summary>
	/// Unlock state from the last show. A value of 1 lets Next start a new game, 2 shows the
	/// all-packages-finished message, and any other value shows the missing-stars message.
	/// </summary>
	int isUnlock;

    // Use this for initialization
	void Awake ()
	{
		// Setup runs in Awake, so the listeners exist and the popup is hidden as soon as the
		// object loads, before any Start.
		addEvent ();
		initGame ();
	}

	void initGame()
	{
		gameObject.SetActive(false);
		txtGold.text = "0";
	}
    void Start()
    {
		
    }
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	public void show(int star = 0, int coins = 0, int unlock = 0)
	{
		isUnlock = unlock;
		txtMessage.text = string.Empty;
		txtGold.text = coins.ToString ();
		this.gameObject.SetActive (true);
		content.gameObject.GetComponent<RectTransform>().transform.localScale = new Vector3(0, 0, 0);
		LeanTween.scale(content.gameObject.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack).setDelay(0.5f);

		//show star effect
		star1.gameObject.GetComponent<RectTransform> ().transform.localScale = new Vector3 (0, 0, 0);
		star2.gameObject.GetComponent<RectTransform> ().transform.localScale = new Vector3 (0, 0, 0);
		star3.gameObject.GetComponent<RectTransform> ().transform.localScale = new Vector3 (0, 0, 0);
		// Stars start 0.3 seconds apart after a 1 second delay; for 3 stars they begin at 1.0, 1.3
		// and 1.6 seconds. Only the last star's tween in each branch carries the interstitial
		// check, so the check runs once per show.
		if (star == 3) {
			LeanTween.scale (star1.gameObject.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), 0.5f).setEase (LeanTweenType.easeOutBack).setDelay (1f);
			LeanTween.scale (star2.gameObject.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), 0.5f).setEase (LeanTweenType.easeOutBack).setDelay (1.3f);	
			LeanTween.scale (star3.gameObject.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), 0.5f).setEase (LeanTweenType.easeOutBack).setDelay (1.6f).setOnComplete(()=>{
				checkAndShowInterstitial();
			});
		}
		else if (star == 2) {
			LeanTween.scale (star1.gameObject.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), 0.5f).setEase (LeanTweenType.easeOutBack).setDelay (1f);
			LeanTween.scale (star2.gameObject.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), 0.5f).setEase (LeanTweenType.easeOutBack).setDelay (1.3f).setOnComplete(()=>{
				checkAndShowInterstitial();
			});	
		}
		else if (star == 1) {
			LeanTween.scale (star1.gameObject.GetComponent<RectTransform> (), new Vector3 (1, 1, 1), 0.5f).setEase (LeanTweenType.easeOutBack).setDelay (1f).setOnComplete(()=>{
				checkAndShowInterstitial();
			});
		} else {
			// For 0 or any value outside 1 to 3, star1 tweens from zero to zero, so nothing
			// appears. The tween only delays the interstitial check, which fires at 0.8 + 0.5 =
			// 1.3 seconds.
			LeanTween.scale (star1.gameObject.GetComponent<RectTransform> (), new Vector3 (0, 0, 0), 0.5f).setEase (LeanTweenType.easeOutBack).setDelay (0.8f).setOnComplete(()=>{
				checkAndShowInterstitial();
			});
		}
	}
	public void hide()
	{
		LeanTween.scale(content.gameObject.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.3f).setOnComplete(()=>{
			this.gameObject.SetActive (false);
		});
		// resumGame and stopping the interstitial run at once, not after the 0.3 second shrink.
		mainGame.GetComponent<PlayGameSreen> ().resumGame ();
		//hide interstitial
		GameObject g = GameObject.Find("BannerAdmob");
		if (g != null) {
			g.GetComponent<BannerAdmob> ().stopInterstitial ();
		}
	}
	void checkAndShowInterstitial(){
		GameObject g = GameObject.Find("BannerAdmob");
		if (g != null) {
			// Only a bannerType of 1 shows the interstitial. If no BannerAdmob object is found, no
			// ad is shown.
			if(g.GetComponent<BannerAdmob> ().bannerType == 1) //mean show interstitial
				g.GetComponent<BannerAdmob> ().showInterstitial ();
		}
	}
	//PRIVATE FUNCTION

	void addEvent()
	{
		btnShareFB.GetComponent<Button> ().onClick.AddListener (() => onClickButton ("btn_share_fb"));
		btnMenu.GetComponent<Button> ().onClick.AddListener (() => onClickButton ("btn_menu"));
		btnReplay.GetComponent<Button> ().onClick.AddListener (() => onClickButton ("btn_replay"));
		btnNext.GetComponent<Button> ().onClick.AddListener (() => onClickButton ("btn_next"));
	}

	void onClickButton(string btnName)
	{
		Color32 bg_color = new Color32(49, 56, 66, 1);
		if (btnName.Equals ("btn_share_fb")) {
			mainGame.GetComponent<PlayGameSreen> ().shareFacebook ();
		} else if (btnName.Equals ("btn_menu")) {
			hide ();
			AutoFade.LoadLevel ("Main", 0.3f, 0.3f, bg_color);
		} else if (btnName.Equals ("btn_replay")) {
			hide ();
			mainGame.GetComponent<PlayGameSreen> ().replayGame ();
		} else if (btnName.Equals ("btn_next")) {
			// Next advances only when isUnlock is 1. The button log is written before newGame
			// starts the following level.
			if (isUnlock == 1) {
				txtMessage.text = string.Empty;
				hide ();

				//save log button
				Database.SharedInstance.updateLog("btn_next");

				mainGame.GetComponent<PlayGameSreen> ().newGame ();
			} else if (isUnlock == 2) {//het game demo
				txtMessage.text = "Congratulation! You finished all the packages! Brand-new levels will be ready really soon. Let’s wait for a while!";
			} else {
				DBItemPackage p = Database.SharedInstance.getPackage(GlobalVar.SharedInstance.levelSelected.idPackage);
				// Missing stars are the selected level's package starUnlock minus starCurrent. For
				// example, 9 needed with 7 earned gives "You need 2 more stars", while a
				// difference of exactly 1 uses the singular wording.
				if (p.starUnlock- p.starCurrent == 1) {
					txtMessage.text = "You need 1 more star to get through this package. Please earn more!";
				} else {
					txtMessage.text = "You need " + (p.starUnlock- p.starCurrent) + " more stars to get through this package. Please earn more!";
				}
			}
		} 
	}

}
