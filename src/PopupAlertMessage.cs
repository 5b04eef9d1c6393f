/*
 * Shows a one-button message popup. show puts the given string into txt and scales the panel in.
 * The single button only tweens the panel out and makes no call into mainGame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupAlertMessage : MonoBehaviour
{
	//PUBLIC VARIABLERS
	public GameObject content;
	public GameObject btnYes;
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
	public void show(string txt_alert)
	{
		txt.text = txt_alert;
		this.gameObject.SetActive (true);
		// Scale is set to zero before tweening to one, so each show grows from nothing whatever
		// scale the last hide ended at.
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
	}

	void onClickButton(string btnName)
	{
		hide ();
	}

}
