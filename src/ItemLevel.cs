/*
 * Fills one level tile. It shows the level name and lights as many of the three star images as the
 * level's star count. It then either hides the lock mask and adds a click button, or shows the
 * mask. A click hands the stored level record back to the LevelContainerPage on the tile's
 * grandparent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ItemLevel : MonoBehaviour
{
    public Text label;
    public GameObject star_1;
    public GameObject star_2;
    public GameObject star_3;
    public GameObject mask_mc;
    public Sprite 	star;
    public Sprite 	starActive;
    private DBItemLevel data;

    public void addData(DBItemLevel db, bool isActive){
        data = db;
        resetStar();
        label.text = db.name;
        // Counts outside 1 to 3 leave all three stars dim from resetStar.
        if (db.star == 1) {
            star_1.GetComponent<Image>().sprite = starActive;
        }
        if (db.star == 2) {
	        star_1.GetComponent<Image>().sprite = starActive;
            star_2.GetComponent<Image>().sprite = starActive;
        }
        if (db.star == 3) {
	        star_1.GetComponent<Image>().sprite = starActive;
	        star_2.GetComponent<Image>().sprite = starActive;
	        star_3.GetComponent<Image>().sprite = starActive;
        }
        if(isActive){
            mask_mc.SetActive(false);
            // The button is only added to unlocked tiles, so locked tiles ignore clicks.
            this.gameObject.AddComponent<Button>();
            this.gameObject.GetComponent<Button>().onClick.AddListener(() => { this.onClickButton(); });

        }else{
            mask_mc.SetActive(true);
        }
    }

    void resetStar() {
		star_1.GetComponent<Image>().sprite = star;
		star_2.GetComponent<Image>().sprite = star;
		star_3.GetComponent<Image>().sprite = star;
    }

    private void onClickButton(){
        LevelContainerPage t = this.transform.parent.parent.GetComponent<LevelContainerPage>();
        t.ItemCallBack(data);
    }
}
