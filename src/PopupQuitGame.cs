/*
 * Confirms leaving the current game. show records whether leaving should go home. Yes fades to the
 * Main scene if so and to SelectLevel otherwise; no hides the popup, and hide resumes the game
 * through mainGame's PlayGameSreen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupQuitGame : MonoBehaviour
{
	//PUBLIC VARIABLERS
	public GameObject content;
	public GameObject btnYes;
	public GameObject btnNo;
	public GameObject mainGame;
	bool isGoHome;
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
	public void show(bool is_home)
	{
		isGoHome = is_home;
		this.gameObject.SetActive (true);
		content.gameObject.GetComponent<RectTransform>().transform.localScale = new Vector3(0, 0, 0);
		LeanTween.scale(content.gameObject.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
	}
	public void hide()
	{
		// The game resumes as soon as hiding starts, before the shrink tween ends.
		mainGame.GetComponent<PlayGameSreen> ().resumGame ();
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
		Color32 bg_color = new Color32(49, 56, 66, 1);
		// The yes path does not call hide, so resumGame is not called before the scene load.
		if (btnName.Equals ("btn_yes")) {
			if (isGoHome) {
				AutoFade.LoadLevel ("Main", 0.3f, 0.3f, bg_color);
			} else {
				AutoFade.LoadLevel ("SelectLevel", 0.3f, 0.3f, bg_color);
			}
		} else if (btnName.Equals ("btn_no")) {
			hide();
		} 
	}

}
