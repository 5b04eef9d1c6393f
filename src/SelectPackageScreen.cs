/*
 * Runs package selection: packages from the Database become horizontal pages in
 * PackageContainerPage that the player drags and that snap to a page on release. Start sets
 * GlobalVar.SharedInstance.scaleX from the screen width before loadData, because loadData and the
 * snapping use it and SelectLevelScreen reads it later. pageCurrent tracks the page shown. During
 * a drag the container's isDrag flag is set, so releasing over a card does not open it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class SelectPackageScreen : MonoBehaviour
{
	public GameObject container;
	public GameObject btnBack;
	
	/// <summary>
	/// Pointer movement is scaled by 1.2 when moving the container.
	/// </summary>
	private float speed = 1.2f;
	
	private PackageContainerPage containerComponent;
	private int countPage;
	private List<DBItemPackage> package;
	
	private bool isActiveTouch;
	private float mouseStart;
	private float deltaX;
	
	//config animation
	//page
	private float containerStartX;
	private float containerEndX;
	private Tween tweenContainer;
	private Vector3 PositionContainerEnd;
	private Vector3 PositionContainerBackup;
	private int pageCurrent;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		
		//init
		GlobalVar.SharedInstance.scaleX = Screen.width / 640f;
		containerComponent = container.GetComponent<PackageContainerPage>();//object containter is list page
		// This is cleared before any card exists, so the first click is accepted.
		containerComponent.isDrag = false;
		countPage = 0;
		pageCurrent = 0;
		containerComponent.removeAllContent();
		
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
					PositionContainerBackup = container.transform.position;
					Debug.Log ("TouchPhase.Began");
					break;
				case TouchPhase.Moved:
					deltaX = touch.deltaPosition.x;
					onRenderContainer ();
					// On touch, any movement counts as a drag.
					containerComponent.isDrag = true;
					Debug.Log ("TouchPhase.Moved " + touch.deltaPosition.x);
					break;
				case TouchPhase.Ended:
					isActiveTouch = false;
					onReturnPositionContainer ();
					// This is reset after the snap, so the next tap on a card is accepted.
					containerComponent.isDrag = false;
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
				containerComponent.isDrag = false;
			}
			
			if (isActiveTouch) {
				deltaX = mousePosition.x - mouseStart;
				// With the mouse, a drag counts only once the container has moved more than 10
				// units from where it was at button down.
				if (Mathf.Abs(PositionContainerBackup.x - container.transform.position.x) > 10) {
					containerComponent.isDrag = true;
				}
				onRenderContainer ();
				mouseStart = mousePosition.x;
			}
		}
	}
	
	/// <summary>
	/// Loads the data.
	/// </summary>
	void loadData ()
	{
		package = Database.SharedInstance.getListPackage ();
		containerComponent.removeAllContent ();
		containerComponent.createContent (package);
		countPage = containerComponent.getCountPage ();
		pageCurrent = 0;
		//page move
		containerStartX = 0;
		containerEndX = 640 * (countPage - 1) * GlobalVar.SharedInstance.scaleX;
		
		if (GlobalVar.SharedInstance.packageSelected != null) {
			// Package ids start at 1, so id 3 maps to page 2; coming back from the level screen
			// jumps with a near-instant 0.01 second tween to the package chosen before.
			pageCurrent = GlobalVar.SharedInstance.packageSelected.id - 1;
			float timeRuntime = 0.01f;
			float newPositionX = containerStartX - (pageCurrent) * (640 * GlobalVar.SharedInstance.scaleX);
			PositionContainerEnd = new Vector3 (newPositionX, container.transform.position.y, container.transform.position.z);
			container.transform.DOMove (PositionContainerEnd, timeRuntime).SetEase (Ease.OutBack);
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
		AutoFade.LoadLevel ("Main", 0.2f, 0.2f, color);
	}
	
	/// <summary>
	/// Moves container
	/// </summary>
	private void onRenderContainer ()
	{
		container.transform.Translate (deltaX * speed, 0, 0);
	}
	
	/// <summary>
	/// Returns Position container
	/// </summary>
	private void onReturnPositionContainer ()
	{
		if (countPage > 0) {
			stopTween ();
			
			float timeRuntime = 0.5f;
			float newPositionX = 0;
		
			// Beyond the first page's position snaps to page 0; beyond the last page's position
			// snaps to countPage - 1.
			if (container.transform.position.x > containerStartX) {//go left
				newPositionX = containerStartX;
				float distance = Mathf.Abs (container.transform.position.x - containerStartX);
				timeRuntime = distance / Screen.width;
				pageCurrent = 0;
			} else if (container.transform.position.x < -containerEndX) {//go right
				newPositionX = -containerEndX;
				float distance = Mathf.Abs (container.transform.position.x + containerEndX);
				timeRuntime = distance / Screen.width;
				pageCurrent = countPage - 1;
			} else {
				//move next Page && move previous page
				//middle move;
				if (container.transform.position.x > PositionContainerBackup.x) {
					// A move of 80 or more units from the press position changes pageCurrent by
					// one: right goes back and left goes forward. Anything smaller returns to the
					// same page.
					if (Mathf.Abs (container.transform.position.x - PositionContainerBackup.x) >= 80) {
						pageCurrent--;
					}
				} else {
					if (Mathf.Abs (container.transform.position.x - PositionContainerBackup.x) >= 80) {
						pageCurrent++;
					}
				}
	
				// Example with a 1080 wide screen: scaleX = 1.6875, so a page is 1080 units and
				// page 2 targets -2160.
				newPositionX = containerStartX - (pageCurrent) * (640 * GlobalVar.SharedInstance.scaleX);
				float distance = Mathf.Abs (container.transform.position.x - newPositionX);
				// Duration scales with distance: a 540 unit move on a 1080 wide screen takes 540 /
				// 1080 = 0.5 seconds.
				timeRuntime = distance / Screen.width;	
			}
			
			//animation
			tweenContainer.Kill ();
			tweenContainer = null;
			PositionContainerEnd = new Vector3 (newPositionX, container.transform.position.y, container.transform.position.z);
			tweenContainer = container.transform.DOMove (PositionContainerEnd, timeRuntime).SetEase (Ease.OutCubic);
		}
	}
	
	/// <summary>
	/// Stops the tween.
	/// </summary>
	private void stopTween ()
	{
		if (tweenContainer != null) {
			// A zero time scale freezes the tween in place, so the drag continues from the current
			// position; onReturnPositionContainer kills it before starting the next one.
			tweenContainer.timeScale = 0;
		}
	}
}
