/*
 * Fills one package card from a DBItemPackage and makes unlocked cards clickable; a click passes
 * the stored package to the PackageContainerPage on the card's grandparent, which is
 * containerHolder's parent once PackageContainerPage has parented the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPackage : MonoBehaviour
{
	public Text title;
	public Text packageName;
	public GameObject bg;
	public GameObject img_lock;
	public Text txtStar;
	public Sprite bg_1;
	public Sprite bg_2;
	public Sprite bg_3;
	public Sprite bg_4;

	private DBItemPackage data;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void addData (DBItemPackage db, bool isActive)
	{
		data = db;
		packageName.text = data.name;
		title.text = data.title;
		txtStar.text = "Total: " + data.starCurrent + "/" + data.starUnlock;
		// Ids 1 to 4 pick bg_1 to bg_4; any other id keeps the prefab's sprite.
		if (data.id == 1) {
			bg.GetComponent<Image> ().sprite = bg_1;
		} if (data.id == 2) {
			bg.GetComponent<Image> ().sprite = bg_2;
		} if (data.id == 3) {
			bg.GetComponent<Image> ().sprite = bg_3;
		} if (data.id == 4) {
			bg.GetComponent<Image> ().sprite = bg_4;
		}
		if (isActive) {
			img_lock.SetActive (false);
			// The Button is added only to unlocked cards, so locked cards ignore clicks.
			gameObject.AddComponent<Button> ();
			gameObject.GetComponent<Button> ().onClick.AddListener (() => {
					onClickButton ();
				});
		} else {
			img_lock.SetActive (true);
		}
	}

	void onClickButton ()
	{
		PackageContainerPage pageParentObject = transform.parent.parent.GetComponent<PackageContainerPage> ();
		pageParentObject.ItemCallBack (data);
	}
}
