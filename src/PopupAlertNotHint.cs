/*
 * Tells the player their coins are too few for a hint and offers to buy more. show reads the gold
 * count from GlobalVar into the message and scales the panel in. Yes hides the popup and calls
 * showScreenInAppPurchase on mainGame's PlayGameSreen; no hides it and calls continuesGame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupAlertNotHint : MonoBehaviour
{
	//PUBLIC VARIABLERS
	public GameObject content;
	public GameObject btnYes;
	public GameObject btnNo;
	public GameObject mainGame;
	public Text txt;
    // Use this for initialization
    void Start()
    {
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
		txt.text = "You have " + golds + " coins not enough to use HINT. Do you want to buy more coins ?";
		this.gameObject.SetActive (true);
		content.gameObject.GetComponent<RectTransform>().transform.localScale = new Vector3(0, 0, 0);
		LeanTween.scale(content.gameObject.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);

	}
	public void hide()
	{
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

	/// <summary>
	/// hide only starts the shrink tween. The PlayGameSreen call then runs in the same frame, while
	/// the popup is still animating out.
	/// </summary>
	void onClickButton(string btnName)
	{
		if (btnName.Equals ("btn_yes")) {
			hide ();
			mainGame.GetComponent<PlayGameSreen> ().showScreenInAppPurchase ();
		} else if (btnName.Equals ("btn_no")) {
			hide ();
			mainGame.GetComponent<PlayGameSreen> ().continuesGame ();
		} 
	}

}
