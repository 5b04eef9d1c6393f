/*
 * Draws one dot per page in a centred row and marks the current page's dot with the active sprite.
 * createContent clears old children, makes count dots and positions them. setActivePage then swaps
 * sprites and records the page index, which getPageCurrent returns. Start must have run before
 * createContent so that listDot exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class LevelPageControl : MonoBehaviour
{
    public GameObject btnDot;
    public Sprite 	dot;
    public Sprite 	dotActive;
    private ArrayList listDot;
    private int pageCurrent;

    // Start is called before the first frame update
    void Start(){
        this.listDot = new ArrayList();
    }

    // Update is called once per frame
    void Update(){}

    public void createContent(int count){
        this.removeAllContent();
        this.listDot.Clear();
        for (int i = 0; i < count; i++)
        {
            GameObject itemObject = Instantiate(this.btnDot, transform.position, Quaternion.identity) as GameObject;
            this.listDot.Add(itemObject);
            itemObject.transform.SetParent(this.gameObject.transform);
            itemObject.name = "dot_" + i;
	    }
        this.renderPos();
    }

    /// <summary>
    /// Destroys every child of this object, collecting them first so the transform is not iterated
    /// while children are removed.
    /// </summary>
    public void removeAllContent(){
        ArrayList myList = new ArrayList();
        foreach (Transform child in this.transform)
        {
            myList.Add(child.gameObject);
        }
        foreach (GameObject child in myList)
        {
            Destroy(child);
        }
    }

    /// <summary>
    /// page must be a valid index into listDot. Every dot is reset to the plain sprite before the
    /// chosen one is lit.
    /// </summary>
    public void setActivePage(int page){
        this.pageCurrent = page;
        if (this.listDot.Count > 0)
        {
            for (int i = 0; i < this.listDot.Count; i++)
            {
                GameObject itemObject = (GameObject)this.listDot[i];
                itemObject.GetComponent<Image>().sprite = this.dot;
            }
            GameObject selected = (GameObject)this.listDot[page];
            selected.GetComponent<Image>().sprite = this.dotActive;
        }
    }

    public int getPageCurrent(){
        return this.pageCurrent;
    }

    private void renderPos(){
        // Dots sit 35 units apart, centred on zero. With 5 dots the start is -4 * 35 / 2 = -70,
        // giving positions -70, -35, 0, 35 and 70.
        var startPosX = -(this.listDot.Count - 1) * 35 / 2f;
        var startPosY = 0f;
        if (this.listDot.Count > 0)
        {
            for (int i = 0; i < this.listDot.Count; i++)
            {
                GameObject itemObject = (GameObject)this.listDot[i];
                var itemTransform = (RectTransform)itemObject.transform;
                itemTransform.localScale = new Vector3(1f, 1f, 1f);
                Vector2 position = itemObject.transform.position;
                position.x = startPosX + ( (i) * 35);
                position.y = startPosY;
                itemTransform.anchoredPosition = position;
            }
        }
    }
}
