/*
 * Confirms restarting the current level. Yes hides the popup and calls newGame on mainGame's
 * PlayGameSreen; no only hides it. Because hide itself calls resumGame, both buttons resume the
 * game, and on yes this happens before newGame runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupResetGame : MonoBehaviour
{
	//PUBLIC VARIABLERS
	public GameObject content;
	public GameObject btnYes;
	public GameObject btnNo;
	public GameObject mainGame;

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
		this.gameObject.SetActive (true);
		content.gameObject.GetComponent<RectTransform>().transform.localScale = new Vector3(0, 0, 0);
		LeanTween.scale(content.gameObject.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
	}
	public void hide()
	{
		LeanTween.scale(content.gameObject.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.3f).setOnComplete(()=>{
			// resumGame runs right after the shrink tween starts, not when the tween completes.
			this.gameObject.SetActive (false);});
		mainGame.GetComponent<PlayGameSreen> ().resumGame ();
	}

	//PRIVATE FUNCTION

	void addEvent()
	{
		btnYes.GetComponent<Button> ().onClick.AddListener (() => onClickButton ("btn_yes"));
		btnNo.GetComponent<Button> ().onClick.AddListener (() => onClickButton ("btn_no"));
	}

	void onClickButton(string btnName)
	{
		if (btnName.Equals ("btn_yes")) {
			hide ();
			mainGame.GetComponent<PlayGameSreen> ().newGame ();
		} else if (btnName.Equals ("btn_no")) {
			hide ();
		} 
	}

}
