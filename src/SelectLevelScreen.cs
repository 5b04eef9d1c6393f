/*
 * Shows the levels of the package in GlobalVar.SharedInstance.packageSelected as horizontal pages
 * dragged by finger or mouse. Start clears and refills LevelContainerPage and LevelPageControl
 * from the Database and wires the back button. Update turns each frame's horizontal movement into
 * a container translation, and on release onReturnPositionContainer snaps the container to a page
 * with a tween and marks that page in the indicator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class SelectLevelScreen : MonoBehaviour
{
	public LevelPageControl pageControl;
	public GameObject container;
	public GameObject btnBack;
	public Text title;
	private float speed = 1.0f;
	
	private LevelContainerPage containerComponent;
	private int countPage;
	private List<DBItemLevel> levels;
	
	private bool isActiveTouch;
	private float mouseStart;
	private float deltaX;
	
	//config animation
	//page
	private float containerStartX;
	private float containerEndX;
	private Tweener tweenContainer;
	private Vector3 PositionContainerEnd;
	private Vector3 PositionContainerBackup;
	private int pageCurrent;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		//init
		containerComponent = container.GetComponent<LevelContainerPage>();//object containter is list page
		countPage = 0;
		containerComponent.removeAllContent();
		pageControl.removeAllContent();
		
		loadData ();
		addEvent ();
		
		//ADMOB
		GameObject object_admob = GameObject.Find ("BannerAdmob");
		if (object_admob != null) {
			object_admob.GetComponent<BannerAdmob> ().stopBanner ();
		}
	}
	
	void Update ()
	{
		RuntimePlatform platform = Application.platform;
		if (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer) {//Mobile
			if (Input.touchCount > 0) {
				Touch touch = Input.touches [0];
				switch (touch.phase) {
				case TouchPhase.Began:
					stopTween ();
					isActiveTouch = true;
					// The position at touch start is what the release compares against to decide
					// whether the page changed.
					PositionContainerBackup = container.transform.position;
					Debug.Log ("TouchPhase.Began");
					break;
				case TouchPhase.Moved:
					deltaX = touch.deltaPosition.x;
					onRenderContainer ();
					Debug.Log ("TouchPhase.Moved " + touch.deltaPosition.x);
					break;
				case TouchPhase.Ended:
					isActiveTouch = false;
					onReturnPositionContainer ();
					Debug.Log ("TouchPhase.Ended");
					break;
				}
			}
		} else {//PC
			Vector3 mousePosition = Input.mousePosition;
			if (Input.GetMouseButtonDown (0)) {
				stopTween ();
				isActiveTouch = true;
				mouseStart = mousePosition.x;
				PositionContainerBackup = container.transform.position;
			} else if (Input.GetMouseButtonUp (0)) {
				isActiveTouch = false;
				onReturnPositionContainer ();
			}
			
			if (isActiveTouch) {
				// The mouse delta is the change in x since the previous frame, and mouseStart is
				// then reset, so each frame moves the container only by the new movement.
				deltaX = mousePosition.x - mouseStart;
				onRenderContainer ();
				mouseStart = mousePosition.x;
			}
		}
	}
	
	void loadData ()
	{
		Debug.Log (GlobalVar.SharedInstance.packageSelected);
		// With no selected package nothing is built and countPage stays 0, which turns
		// onReturnPositionContainer into a no-op.
		if (GlobalVar.SharedInstance.packageSelected != null) {
			title.text = "SELECT LEVEL \"" + GlobalVar.SharedInstance.packageSelected.title + "\"";
			
			levels = Database.SharedInstance.getListLevel (GlobalVar.SharedInstance.packageSelected.id);
			
			containerComponent.removeAllContent ();
			containerComponent.createContent (levels);
			countPage = containerComponent.getCountPage ();
			
			//create item
			//page control
			pageControl.removeAllContent();
			pageControl.createContent(countPage);
			pageControl.setActivePage(0);
			//page move
			containerStartX = 0;
			// This is the width of every page after the first, in screen units, using the scaleX
			// that SelectPackageScreen.Start set; for 5 pages and scaleX 1.5 it is 640 * 4 * 1.5 =
			// 3840.
			containerEndX = 640* (countPage - 1) * GlobalVar.SharedInstance.scaleX;
		}
	}
	
	void addEvent ()
	{
		btnBack.GetComponent<Button> ().onClick.AddListener (() => {
				onBack ();
			});
	}
	
	void onBack ()
	{
		Color color = new Color32 (49, 56, 66, 1);
		AutoFade.LoadLevel ("SelectPackage", 0.2f, 0.2f, color);
	}
	
	
	//============ACTION
	private void onRenderContainer ()
	{
		container.transform.Translate (deltaX * speed, 0, 0);
	}
	
	private void onReturnPositionContainer ()
	{
		if (countPage > 0) {
			stopTween ();
			
			float timeRuntime = 0.5f;
			float newPositionX = 0;
			// Dragging past the first page's position snaps back to page 0, and dragging past the
			// last page's position snaps to the last page.
			if (container.transform.position.x > containerStartX) {
				newPositionX = containerStartX;
				float distance = Mathf.Abs (container.transform.position.x - containerStartX);
				timeRuntime = distance / Screen.width;
				pageControl.setActivePage (0);
			} else if (container.transform.position.x < -containerEndX) {
				newPositionX = -containerEndX;
				float distance = Mathf.Abs (container.transform.position.x + containerEndX);
				timeRuntime = distance / Screen.width;
				pageControl.setActivePage (countPage - 1);
			} else {
				//move next Page && move previous page
				int pageTmp = pageControl.getPageCurrent ();
				//middle move;
				if (container.transform.position.x > PositionContainerBackup.x) {
					// Inside the range, a move of at least 80 units from the touch-start position
					// changes the page by one: dragging right goes back and dragging left goes
					// forward. Smaller moves return to the current page.
					if (Mathf.Abs (container.transform.position.x - PositionContainerBackup.x) >= 80) {
						pageTmp--;
					}
				} else {
					if (Mathf.Abs (container.transform.position.x - PositionContainerBackup.x) >= 80) {
						pageTmp++;
					}
				}
				
				// With scaleX 1.5, page 2 targets 0 - 2 * 960 = -1920.
				newPositionX = containerStartX - (pageTmp) * (640 * GlobalVar.SharedInstance.scaleX);
				float distance = Mathf.Abs (container.transform.position.x - newPositionX);
				timeRuntime = distance / Screen.width;
				pageControl.setActivePage (pageTmp);
			}
			
			//animation
			tweenContainer.Kill ();
			tweenContainer = null;
			PositionContainerEnd = new Vector3 (newPositionX, container.transform.position.y, container.transform.position.z);
			// The snap always takes 1 second with an overshooting OutBack ease.
			tweenContainer = container.transform.DOMove (PositionContainerEnd, 1.0f).SetEase (Ease.OutBack);
		}
	}
	
	private void stopTween ()
	{
		if (tweenContainer != null) {
			// A zero time scale freezes the tween where it is, so a new drag starts from there;
			// the frozen tween is killed when the next snap begins.
			tweenContainer.timeScale = 0;
		}
	}
}
