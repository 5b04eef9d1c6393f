using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HowToPlayScreen : MonoBehaviour {
	public GameObject container;
	public GameObject btn1;
	public GameObject btn2;
	public GameObject btn3;
	public GameObject btn4;
	public GameObject btn5;
	public GameObject btn6;
	public GameObject content1;
	public GameObject content2;
	public GameObject content3;
	public GameObject content4;
	public GameObject content5;
	public GameObject content6;
	public Sprite dot;
	public Sprite dotActive;
	public GameObject BtnSkip;

	private bool isActiveTouch;
	private float mouseStart;
	private float deltaX;
	private float containerStartX;
	private float containerEndX;
	private Tweener tweenContainer;
	private Vector3 PositionContainerEnd;
	private Vector3 PositionContainerBackup;
	private int pageCurrent;
	private float speed = 1.2f;
	private int countPage = 5;
	// Use this for initialization
	void Start () {
		GlobalVar.SharedInstance.scaleX = Screen.width / 640f;
		isActiveTouch = false;
		init ();
		addEventButton ();
		GameObject facebookBox = GameObject.Find("FacebookBox");
		Debug.Log ("facebookBox " + facebookBox);

		GameObject objBannerAdmob = GameObject.Find("BannerAdmob");
		if (objBannerAdmob != null) {
			objBannerAdmob.GetComponent<BannerAdmob>().stopBanner();
		}
	}

	void init() {
		btn1.GetComponent<Image>().sprite = dot;
		btn2.GetComponent<Image>().sprite = dot;
		btn3.GetComponent<Image>().sprite = dot;
		
		containerStartX = 320 * GlobalVar.SharedInstance.scaleX;
		containerEndX = 640 * countPage * GlobalVar.SharedInstance.scaleX - containerStartX;
		this.setPageControl(0);
		
	}

	// Update is called once per frame
	void Update () {
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			if (Input.touchCount > 0)
			{
				Touch touch = Input.touches[0];
				
				switch (touch.phase)
				{
				case TouchPhase.Began:
					this.stopTween();
					isActiveTouch = true;
					PositionContainerBackup = container.transform.position;
					Debug.Log ("TouchPhase.Began");
					break;
				case TouchPhase.Moved:
					deltaX = touch.deltaPosition.x;
					this.onRenderContainer();
					Debug.Log ("TouchPhase.Moved " + touch.deltaPosition.x);
					break;
				case TouchPhase.Ended:
					isActiveTouch = false;
					this.onReturnPositionContainer();
					Debug.Log ("TouchPhase.Ended");
					break;
				}
			}
		} else {
			var pos = Input.mousePosition;
			if (Input.GetMouseButtonDown(0)) {
				this.stopTween();
				isActiveTouch = true;
				mouseStart = pos.x;
				PositionContainerBackup = container.transform.position;
			} else if (Input.GetMouseButtonUp (0)){
				isActiveTouch = false;
				this.onReturnPositionContainer();
			}
			if (isActiveTouch) {
				deltaX = pos.x - mouseStart;	
				this.onRenderContainer();
				mouseStart = pos.x;	

			}
		}
	}

	void onRenderContainer() {
		container.transform.Translate(deltaX * speed, 0, 0);
	}

	void onReturnPositionContainer() {
		this.stopTween();
		float timeToEnd = 0.5f;
		float posX;
		//cham dau
		if (container.transform.position.x > containerStartX) {
			posX = containerStartX;
			float distance = Mathf.Abs(container.transform.position.x - containerStartX);
			timeToEnd = distance / Screen.width;
			Debug.Log (timeToEnd);
			this.setPageControl(0);			
		} else if (container.transform.position.x < -containerEndX) {
			posX = -containerEndX;
			float distance = Mathf.Abs(container.transform.position.x + containerEndX);
			timeToEnd = distance / Screen.width;
			this.setPageControl(countPage);		

		} else {
			int temPageCurrent = pageCurrent;
			if (Mathf.Abs(container.transform.position.x - PositionContainerBackup.x) >= 100)
			{
				if (container.transform.position.x > PositionContainerBackup.x) {
					temPageCurrent --;
				} else  {
					temPageCurrent ++;
				}
			}

			posX = containerStartX - (temPageCurrent * (640 * GlobalVar.SharedInstance.scaleX));
			float distance = Mathf.Abs(container.transform.position.x - posX);
			timeToEnd = distance / Screen.width;
			this.setPageControl(temPageCurrent);
		}
		PositionContainerEnd = new Vector3(posX, container.transform.position.y, container.transform.position.z);
		tweenContainer = container.transform.DOMove (PositionContainerEnd, timeToEnd).SetEase (Ease.OutBack);

	}

	void stopTween() {
		if (tweenContainer != null) {
			tweenContainer.timeScale = 0;
		}
	}

	void setPageControl(int page) {
		pageCurrent = page;
		btn1.GetComponent<Image>().sprite = dot;
		btn2.GetComponent<Image>().sprite = dot;
		btn3.GetComponent<Image>().sprite = dot;
		btn4.GetComponent<Image>().sprite = dot;
		btn5.GetComponent<Image>().sprite = dot;
		btn6.GetComponent<Image>().sprite = dot;

		content1.GetComponent<HelpContent>().stopVideo();
		content2.GetComponent<HelpContent>().stopVideo();
		content3.GetComponent<HelpContent>().stopVideo();
		content4.GetComponent<HelpContent>().stopVideo();
		content5.GetComponent<HelpContent>().stopVideo();
		content6.GetComponent<HelpContent>().stopVideo();				
		
		if (page == 0) {
			btn1.GetComponent<Image>().sprite = dotActive;		
			content1.GetComponent<HelpContent>().startVideo();	
		} else if (page == 1) {
			btn2.GetComponent<Image>().sprite = dotActive;
			content2.GetComponent<HelpContent>().startVideo();	
		} else if (page == 2) {
			btn3.GetComponent<Image>().sprite = dotActive;
			content3.GetComponent<HelpContent>().startVideo();	
		} else if (page == 3) {
			btn4.GetComponent<Image>().sprite = dotActive;
			content4.GetComponent<HelpContent>().startVideo();	
		} else if (page == 4) {
			btn5.GetComponent<Image>().sprite = dotActive;
			content5.GetComponent<HelpContent>().startVideo();	
		} else {
			btn6.GetComponent<Image>().sprite = dotActive;
			content6.GetComponent<HelpContent>().startVideo();	
		}
	}

	void addEventButton() {
		BtnSkip.GetComponent<Button>().onClick.AddListener(() => onClickButton("go_home") );
	}

	void onClickButton(string btnName) {
		Color fadeColor = new Color32(49, 56, 66, 1);
		if (btnName.Equals("go_home")) {
			AutoFade.LoadLevel("Main",0.3f,0.3f,fadeColor);
		}
	}
}
