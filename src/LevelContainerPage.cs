/*
 * Builds the level tiles from a list of level records and lays them out in pages of twelve, with
 * pages placed side by side 640 units apart. Each tile is told whether it is unlocked. Tiles call
 * ItemCallBack when picked, which records the level and fades to the gameplay scene.
 * removeAllContent clears the tiles under containerHolder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class LevelContainerPage : MonoBehaviour
{
    public GameObject containerHolder;
    public GameObject item;
    private List<DBItemLevel> levels;
    private int countPage;
    private ArrayList listItem;
    private float startX = 50f;
    private float startY = -50;
    private float startW = 150;
    private int countItemInPage = 12;
    // Start is called before the first frame update
    void Start(){
        this.listItem = new ArrayList();
    }

    // Update is called once per frame
    void Update(){}

    public void createContent(List<DBItemLevel> l){
        this.levels = l;
        float lengthItem = this.levels.Count;
        // Float division lets a partial page count: 13 levels gives ceil(1.08) = 2 pages.
        this.countPage = Mathf.CeilToInt(lengthItem / this.countItemInPage);
	    var startX = this.startX;
	    var startY = this.startY;
	    // The first level is always unlocked, and each later one is unlocked only if the level
	    // before it has isPlay equal to 1.
	    var isActive = true;
        for (int i = 0; i < lengthItem; i++)
        {
            GameObject itemObject = Instantiate(this.item, transform.position, Quaternion.identity) as GameObject;
            this.listItem.Add(itemObject);
            itemObject.transform.SetParent(this.containerHolder.gameObject.transform);
            itemObject.name = "it_" + i;

            var itemTransform = (RectTransform)itemObject.transform;
            itemTransform.localScale = new Vector3(1f, 1f, 1f);
            // Integer division picks the page, column and row. For i = 13 that is page 1, column
            // 1, row 0, so x = 50 + 150 + 640 = 840 and y = -50.
            startX = this.startX + this.startW * (i % 4) + (640 * Mathf.CeilToInt(i / this.countItemInPage));
            startY = this.startY - (this.startW * Mathf.CeilToInt((i % this.countItemInPage) / 4));

            Vector2 position = itemObject.transform.position;
            position.x = startX;
            position.y = startY;
            itemTransform.anchoredPosition = position;
		    var t = itemObject.GetComponent<ItemLevel>();
		    t.addData(this.levels[i], isActive);
		    isActive = this.levels[i].isPlay == 1;
        }
    }

    public void removeAllContent(){
        ArrayList myList = new ArrayList();
        // Children are collected first so the hierarchy is not walked while it is being destroyed.
        foreach (Transform child in this.containerHolder.transform)
        {
            myList.Add(child.gameObject);
        }
        foreach (GameObject child in myList)
        {
            Destroy(child);
        }
    }

    public int getCountPage(){return this.countPage;}

    public void ItemCallBack(DBItemLevel db){
        GlobalVar.SharedInstance.levelSelected = db;
        Color c = new Color32(
            49,
            56,
            66,
            1
        );
        AutoFade.LoadLevel("PlayGame", 0.3f, 0.3f, c);
    }
}
