/*
 * Builds one card per package under containerHolder, one page width apart, and turns a card click
 * into a move to the level screen. SelectPackageScreen drives it in the order removeAllContent,
 * createContent, getCountPage, and sets isDrag so that releasing a drag is not taken as a click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PackageContainerPage : MonoBehaviour
{
	
	public GameObject containerHolder;
	public GameObject item;
	
	private List<DBItemPackage> packages;
	private float startX = 0;
	private float startY = 0;
	private float startW = 640;
	private int countPage;//count level == count page
	private ArrayList listItem;
	public bool isDrag;
	
	// Use this for initialization
	void Start ()
	{
		listItem = new ArrayList ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Creates the content.
	/// </summary>
	/// <param name="l">List.</param>
	public void createContent (List<DBItemPackage> l)
	{
		packages = l;
		countPage = packages.Count;
		float x = startX;
		float y = startY;
		bool isActive = true;
		for (int i = 0; i < countPage; i++) {
			GameObject tempItem = Instantiate (item, transform.position, Quaternion.identity) as GameObject;
			listItem.Add (tempItem);
			tempItem.transform.SetParent (containerHolder.gameObject.transform);
			tempItem.name = "it_" + i;
			
			RectTransform rect = (RectTransform)tempItem.transform;
			rect.localScale = new Vector3 (1, 1, 1);
			// Cards sit at x = 0, 640, 1280 and so on in anchored units; for i = 2 that is 0 + 640
			// * 2 = 1280.
			x = startX + (startW * i);
			y = startY;
			Vector2 pos = new Vector2 (x, y);
			pos.x = x;
			pos.y = y;
			rect.anchoredPosition = pos;

			//get db
			ItemPackage itemComponent = tempItem.GetComponent<ItemPackage> ();
			itemComponent.addData (packages [i], isActive);
			Debug.Log (packages [i].id + "==" + packages [i].isUnlock);
			// The first card is always unlocked; each later card is unlocked only if the previous
			// package has isUnlock == 1, because isActive is updated after addData.
			isActive = packages [i].isUnlock == 1;
		}
	}
	
	public void removeAllContent ()
	{
		ArrayList removeItem = new ArrayList ();
		foreach (Transform child in containerHolder.transform) {
			removeItem.Add (child.gameObject);
		}
		foreach (GameObject o in removeItem) {
			Destroy (o);
		}
	}
	
	public int getCountPage ()
	{
		return countPage;
	}

	public void ItemCallBack (DBItemPackage db)
	{
		Debug.Log (isDrag);
		Debug.Log (db);
		// Clicks during a drag are ignored; otherwise the package is stored globally for
		// SelectLevelScreen to read.
		if (!isDrag) {
			GlobalVar.SharedInstance.packageSelected = db;
			Debug.Log ("GlobalVar.SharedInstance.packageSelected " + GlobalVar.SharedInstance.packageSelected);
			
			Color color = new Color32 (49, 56, 66, 1);
			AutoFade.LoadLevel ("SelectLevel", 0.3f, 0.3f, color);
		}
	}
}
