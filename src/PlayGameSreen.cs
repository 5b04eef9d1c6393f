/*
 * Runs one puzzle level on a Unity UI board: it builds arrow, destination, combo and border
 * objects from a level's cell strings, moves arrows on swipes, taps and hint steps, and scores the
 * result. A swipe or mouse drag becomes one of the direction letters a to d, and every arrow of
 * that direction is asked to move. Moves go through GameItem.nextMove with the shared map and
 * mapCombo grids, and each move first saves a snapshot in GlobalVar's undo list. checkWin compares
 * GlobalVar.countArrowWin with the number of destinations; on a win it stores stars and coins,
 * posts a sync, and shows the end popup. isPauseGame and timed Invokes gate input during
 * animations, popups and hint playback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;

public class PlayGameSreen : MonoBehaviour {

	public GameObject btnHint;
	public GameObject btnSelectLevel;
	public GameObject btnUndo;
	public GameObject btnReset;
	public GameObject btnMute;

	public Sprite spriteUnMute;
	public Sprite spriteMute;

	public Text lbLevel;
	public Text lbTimeH;
	public Text lbTimeM;
	public Text lbTimeS;

	/// <summary>
	/// Rows of cell strings from Database.loadLevelMap; a cell may hold several tokens joined by
	/// '-'.
	/// </summary>
	private List<List<string>> data = new List<List<string>>();
	public GameObject gameContent;

	public GameObject Arrows1;
	public GameObject Arrows2;
	public GameObject Arrows3;
	public GameObject Arrows4;
	public GameObject Destination1;
	public GameObject Destination2;
	public GameObject Destination3;
	public GameObject Destination4;
	public GameObject Combo1;
	public GameObject Combo2;
	public GameObject Combo3;
	public GameObject Combo4;
	public GameObject Combo5;
	public GameObject Combo6;
	public GameObject Combo10;
	public GameObject Comboi1;
	public GameObject Comboi2;
	public GameObject Border;
	
	public GameObject popupQuitGame;
	public GameObject popupResetGame;
	public GameObject popupEndGame;
	public GameObject popupRemindLogin;
	public GameObject popupAlertInfoHint;
	public GameObject popupAlertNotHint;
	public GameObject popupAlertMessage;

	public Text txtName;
	public Text txtGolds;

	public GameObject avatar;
	private bool isPauseGame;

	/// <summary>
	/// levelCurrent can move to the next level on a win, while levelBackup keeps the level just
	/// played for replay and sharing.
	/// </summary>
	private int levelCurrent;
	private int levelBackup;
	private int countDestination;
	private int star;
	/// <summary>
	/// The touch swipe counts only if the finger travels more than minSwipeDist pixels within
	/// maxSwipeTime seconds of touching down.
	/// </summary>
	private Vector2 fingerStartPos  = Vector2.zero;
	private float fingerStartTime;
	private float	minSwipeDist  = 50f;
	private float	maxSwipeTime  = .5f;
	private bool	isSwipe;
	private Vector3 mouseStart;
	private Vector3 mouseEnd;
	private Vector2 direction;
	private Vector2 swipeType;
	/// <summary>
	/// Counts elapsed seconds up from zero; getStarFromTimer turns it into stars on a win.
	/// </summary>
	private int timeRemaining;

	/// <summary>
	/// Row-major grid of arrows, destinations and borders, with null for empty cells, so
	/// map[row][col] is the item at that cell.
	/// </summary>
	private List<List<GameItem>> map = new List<List<GameItem>>();
	/// <summary>
	/// Same layout as map but holds combo pieces, so a cell can have both a map item and a combo.
	/// </summary>
	private List<List<GameItem>> mapCombo = new List<List<GameItem>>();
	private List<string> listStepHint;
	private bool isUseHint;
	private bool isWinGame;
	private GameObject banner;

	/// <summary>
	/// Number of arrows whose move animation is running; the animation queue is replayed once it
	/// drops to zero.
	/// </summary>
	private int animatingArrowsNumber;
	/// <summary>
	/// Arrows parked by addArrowsIntoQueue until running animations finish.
	/// </summary>
	private List<GameItem> animationQueue = new List<GameItem>();

	void Start () {		
		timeRemaining = 0;
		showTextTime();
		animatingArrowsNumber = 0;
		isPauseGame = false;
		if(GlobalVar.SharedInstance.levelSelected == null)
		{
			// With no level chosen, a default level with id 18 is used so the screen can still
			// start.
			GlobalVar.SharedInstance.levelSelected = new DBItemLevel(18,"18",0,0,4);
		}
		levelCurrent = GlobalVar.SharedInstance.levelSelected.id;
		levelBackup = levelCurrent;
		newGame();
		addEvent();
		checkStatusMusic();
		loadInfoUser();
		//Advertisement
		banner = GameObject.Find("BannerAdmob");
		if(banner != null)
		{
			Debug.Log(Camera.main.pixelWidth);
			Debug.Log(Camera.main.pixelHeight);
			// Scales the height by the width ratio to a 640 px base. For example, at 640x960 the
			// scale is 1 and 960-950=10 is below 50, so type 1 with an interstitial is used; at
			// 1080x1920 the result is 3240 and a banner is requested.
			float widthScale = Camera.main.pixelWidth/640f;
			float realHeight = Camera.main.pixelHeight*widthScale;
			if(realHeight-950>=50)
			{
				banner.GetComponent<BannerAdmob>().bannerType = 0;
			}
			else
			{
				banner.GetComponent<BannerAdmob>().bannerType = 1;
			}
			if(banner.GetComponent<BannerAdmob>().bannerType == 0)
			{
				banner.GetComponent<BannerAdmob>().RequestBanner();
			}
			else
			{
				banner.GetComponent<BannerAdmob>().RequestInterstitial();
			}
		}
	}
	public void loadInfoUser()
	{
		GlobalVar.SharedInstance.getUserCache();
		int ID = GlobalVar.SharedInstance.user.getID();
		string FBID = GlobalVar.SharedInstance.user.getFBID();
		// An ID of -1 means no account is cached, so the cached info is cleared.
		if(ID==-1)
		{
			GlobalVar.SharedInstance.user.clearInfo();
		}
		
		showCoins();
		
		if(FBID!=string.Empty)
		{	
			GameObject FacebookBox = GameObject.Find("FacebookBox");
			if(FacebookBox!=null)
			{
				// The listener is registered before loadAvatar is called, so an avatar event
				// raised during that call still reaches showAvatar.
				Messenger.AddListener<Texture>(Constants.EVENT_GET_AVATAR, showAvatar);

				FacebookBox.GetComponent<FacebookBox>().loadAvatar();
			}
		}
	}
	private void showCoins()
	{
		GlobalVar.SharedInstance.getUserCache();
		txtName.text = GlobalVar.SharedInstance.user.getFullName();		
		txtGolds.text = GlobalVar.SharedInstance.user.getGolds().ToString();
	}
	public void showAvatar(Texture texture)
	{
		Debug.Log("showAvatar");
		if(texture!=null)
		{
			Debug.Log("showAvatar != null");
			RawImage rawImage = avatar.GetComponent<RawImage>();
			rawImage.texture = texture;
		}
	}
	void Update () {
		
		// Mobile builds read touches; every other platform uses the left mouse button.
		if((Application.platform == RuntimePlatform.Android)||(Application.platform == RuntimePlatform.IPhonePlayer))
		{
			if(Input.touchCount > 0)
			{
				foreach (Touch touch in Input.touches)
				{
					switch (touch.phase)
					{
						case TouchPhase.Began :
							isSwipe = true;
							fingerStartTime = Time.time;
							fingerStartPos = touch.position;
							break;
						
						case TouchPhase.Canceled :
							isSwipe = false;						
							break;
						
						case TouchPhase.Moved :
							float gestureTime = Time.time - fingerStartTime;
							float gestureDist = (touch.position - fingerStartPos).magnitude;
							
							// isSwipe is not cleared after a swipe fires, but the move pauses
							// input for 0.4 s, so further Moved events in that time are dropped by
							// checkDirection.
							if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
							{
								direction = touch.position - fingerStartPos;
						        swipeType = Vector2.zero;
						        checkDirection();
							}
							break;
					}
				}
			}
		}
		else
		{
			Vector3 mousePosition = Input.mousePosition;
			if(Input.GetMouseButtonDown(0))
			{
				mouseStart = mousePosition;
			}
			else if(Input.GetMouseButtonUp(0))
			{
				mouseEnd = mousePosition;
				// Both points go to world space before subtracting, so on this path direction is
				// in world units rather than the pixels used for touches.
				mouseStart = Camera.main.ScreenToWorldPoint(mouseStart);
				mouseEnd = Camera.main.ScreenToWorldPoint(mouseEnd);
				direction = new Vector2(mouseEnd.x, mouseEnd.y) - new Vector2(mouseStart.x, mouseStart.y);
	            swipeType = Vector2.zero;
	            checkDirection();
			}
		}
	}
	private void checkDirection()
    {
        // Input is ignored while paused: during the 0.4 s after a move, while a popup is open and
        // during hint playback.
        if (!isPauseGame)
        {
            // make sure it was a legit swipe, not a tap
            if (Mathf.Abs(direction.x) >= 0.7f || Mathf.Abs(direction.y) >= 0.7f)
            {
                // The larger axis wins, and ties go vertical. For example, (120, 40) gives
                // Vector2.right, so callMoveRight plays the "c" arrows.
                if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                {
                    swipeType = Vector2.right * Mathf.Sign(direction.x);
                }
                else
                {
                    swipeType = Vector2.up * Mathf.Sign(direction.y);
                }

                if (swipeType.x != 0.0f)
                {
                    if (swipeType.x > 0.0f)
                    {
                        callMoveRight();
                    }
                    else
                    {
                        callMoveLeft();
                    }
                }
                if (swipeType.y != 0.0f)
                {
                    if (swipeType.y > 0.0f)
                    {
                        callMoveUp();
                    }
                    else
                    {
                        callMoveDown();
                    }
                }
            }
        }
    }
	private void callMoveLeft()
    {
		// The swipe mapping is left = "a", up = "b", right = "c" and down = "d", which matches the
		// arrow prefabs Arrows1 to Arrows4.
		playAllArrows("a");
    }

    private void callMoveRight()
    {
		playAllArrows("c");
    }

    private void callMoveUp()
    {
		playAllArrows("b");
    }

    private void callMoveDown()
    {
	    playAllArrows("d");
    }

//Logic game =================
	public void newGame()
	{
		// Every per-level counter is reset before loadLevel rebuilds the board; newGame also
		// serves restarts and hints.
		isWinGame = false;
		isUseHint = false;
		showCoins();
		listStepHint = new List<string>();
		GlobalVar.SharedInstance.countArrowWin = 0;
		countDestination = 0;
		star = 0;
		// levelBackup is taken before anything can advance levelCurrent, so replayGame can return
		// to this level.
		levelBackup = levelCurrent;
		GlobalVar.SharedInstance.levelSelected = Database.SharedInstance.getLevel(levelCurrent);
		GlobalVar.SharedInstance.mapUndo = new List<MapUndo>();
		
		Database.SharedInstance.updateLog("newGame:P= "+GlobalVar.SharedInstance.levelSelected.idPackage.ToString()+" L= "+GlobalVar.SharedInstance.levelSelected.id.ToString());

		loadLevel();
	}
	public void replayGame()
	{
		// Undoes the levelCurrent++ that checkWin performs after a win, so the finished level is
		// loaded again.
		levelCurrent = levelBackup;
		Database.SharedInstance.updateLog("replayGame:levelCurrent= "+levelCurrent.ToString());

		newGame();
	}
	private void CallbackShareFB(IShareResult response)
	{
		Debug.Log("CallbackShareFB");
		Debug.Log(response.ToString());
	}
	public void shareFacebook()
	{
		Debug.Log("shareFacebook");
		GameObject FacebookBox = GameObject.Find("FacebookBox");
		if(FacebookBox != null)
		{
			// The post uses levelBackup rather than levelCurrent because a win may already have
			// advanced levelCurrent to the next level.
			bool isLogined = FacebookBox.GetComponent<FacebookBox>().getStatusLogin();			
			if(isLogined)
			{
				Debug.Log("FB.Feed");
				FB.FeedShare(string.Empty, new Uri("http://4arrows.example/"), "4Arrows mobile game",
					"It's a totally brand new game for Puzzle and Logic Lovers.", "I just finished level "+levelBackup+" with "+star+" star(s)", new Uri("http://4arrows.example/images/slide_show/h2.png"), string.Empty, CallbackShareFB);
			}
			else
			{
				popupAlertMessage.GetComponent<PopupAlertMessage>().show("Please login before sharing to Facebook wall.");
			}
		}
	}
	private void loadLevel()
	{
		// The grids are replaced rather than cleared, and every child of gameContent is destroyed
		// before the new level is built.
		map = new List<List<GameItem>>();
		mapCombo = new List<List<GameItem>>();
		removeAllContent();
		if(GlobalVar.SharedInstance.levelSelected!=null)
		{
			GlobalVar.SharedInstance.packageSelected = Database.SharedInstance.getPackage(GlobalVar.SharedInstance.levelSelected.idPackage);
			data = Database.SharedInstance.loadLevelMap(GlobalVar.SharedInstance.levelSelected.id);
			this.lbLevel.text = "LEVEL "+GlobalVar.SharedInstance.levelSelected.name;

			GlobalVar.SharedInstance.countArrowWin = 0;
			GenerateItem();
			GlobalVar.SharedInstance.getUserCache();
			int ID = GlobalVar.SharedInstance.user.getID();
			// On every level id divisible by 4, a player with no account gets the login reminder
			// instead of the timer; continuesGame starts the timer later.
			if(GlobalVar.SharedInstance.levelSelected.id%4 == 0 && ID==-1)
			{
				showPopupRemindLogin();
			}
			else
			{
				startCountTime();
			}
		}
		else
		{
			// With no level to load, the screen fades back to the package selection scene.
			Color color = new Color32(49,56,66,1);
			AutoFade.LoadLevel("SelectPackage", 0.3F, 0.3F, color);
		}
	}
	private void GenerateItem()
	{	
		if(data.Count>0)
		{
			for(int row = 0; row<data.Count;row++)
			{
				List<GameItem> items = new List<GameItem>();
				List<GameItem> itemCombos = new List<GameItem>();
				for(int col=0;col<data[row].Count;col++)
				{
					String txt = data[row][col];
					// Each '-' separated token is offered to all four factories. Each token needs
					// at least two characters, because newArrows and newCombo call Substring on
					// the first two characters.
					string[] lineItem = txt.Split('-');
					
					GameItem destination,arrow, combo, border;
					// Per token, an arrow wins over a destination and a destination over a border,
					// while a combo is kept separately in itemCombos.
					for(int k=0;k<lineItem.Length;k++)
					{
						destination = newDestination(lineItem[k],row,col);
						combo = newCombo(lineItem[k],row,col);
						arrow = newArrows(lineItem[k],row,col);
						border = newBorder(lineItem[k],row,col);
						if(combo!=null)
						{
							itemCombos.Add(combo);
						}
						if(arrow!=null)
						{
							items.Add(arrow);
						}
						else if(destination!=null)
						{
							items.Add(destination);
							countDestination++;
						}
						else if(border!=null)
						{
							items.Add(border);
						}
					}
					// Padding with null keeps items[col] and itemCombos[col] on their column, as
					// long as a cell adds at most one map item and one combo.
					if(items.Count<=col)
					{
						items.Add(null);			
					}
					if(itemCombos.Count<=col)
					{
						itemCombos.Add(null);			
					}
				}
				map.Add(items);
				mapCombo.Add(itemCombos);
			}
			sortLayerArrow();
		}
	}
	private void sortLayerArrow()
	{
		
		for(int i=0;i<mapCombo.Count;i++)
		{
			for(int j=0;j<mapCombo[i].Count;j++)
			{				
				GameItem item = mapCombo[i][j];
				if(item!=null)
				{
					if(item.type == "combo")
					{
						// Only the door combos t6 to t9 are reparented here, ahead of arrows and
						// destinations.
						if(item.comboType == "t6" || item.comboType == "t7" || item.comboType == "t8" || item.comboType == "t9")
						{
							item.objectItem.transform.SetParent(gameContent.transform);
							RectTransform rct = (RectTransform)item.objectItem.transform;
							rct.localScale = new Vector3(1,1,1);
						}
					}
				}
			}
		}
		Debug.Log("sort layer arrow");
		for(int i=0;i<map.Count;i++)
		{
			for(int j=0;j<map[i].Count;j++)
			{				
				GameItem item = map[i][j];
				if(item!=null)
				{
					if(item.type == "arrow")
					{
						item.objectItem.transform.SetParent(gameContent.transform);
						// In UI drawing a later sibling is drawn on top, so moving each arrow last
						// puts it above the combos placed before it.
						item.objectItem.transform.SetAsLastSibling();
						RectTransform rct = (RectTransform)item.objectItem.transform;
						rct.localScale = new Vector3(1,1,1);
					}
				}
			}
		}
		for(int i=0;i<map.Count;i++)
		{
			for(int j=0;j<map[i].Count;j++)
			{				
				GameItem item = map[i][j];
				if(item!=null)
				{
					if(item.type == "destination")
					{
						item.objectItem.transform.SetParent(gameContent.transform);
						RectTransform rct = (RectTransform)item.objectItem.transform;
						rct.localScale = new Vector3(1,1,1);
					}
				}
			}
		}
		Debug.Log("there some combo "+mapCombo.Count.ToString());
	}
	private GameItem newArrows(string txt, int i, int j)
	{
		GameItem item = null;
		GameObject mainContent = null;
		int degreeRotate = -1;
		string direction = "a";
		// The second character picks the rotation. A return of -1 means the token is not an arrow,
		// and nothing is created.
		degreeRotate = GlobalVar.SharedInstance.getRotation(txt.Substring(1,1));
		if(degreeRotate!=-1)
		{
			// The first character picks the prefab and arrowType: 1 to 4 map to a to d.
			if(txt.Substring(0,1)=="1")
			{
				mainContent = Instantiate(Arrows1, transform.position, Quaternion.identity) as GameObject;
				direction = "a";
			}
			else if(txt.Substring(0,1)=="2")
			{
				mainContent = Instantiate(Arrows2, transform.position, Quaternion.identity) as GameObject;
				direction = "b";
			}
			else if(txt.Substring(0,1)=="3")
			{
				mainContent = Instantiate(Arrows3, transform.position, Quaternion.identity) as GameObject;
				direction = "c";
			}
			else if(txt.Substring(0,1)=="4")
			{
				mainContent = Instantiate(Arrows4, transform.position, Quaternion.identity) as GameObject;
				direction = "d";
			}
			
			if(mainContent!=null)
			{
				mainContent.name = "arrow_"+i.ToString()+"_"+j.ToString();
				mainContent.transform.SetParent(gameContent.transform);
				RectTransform rect = (RectTransform)mainContent.transform;
				rect.localScale = new Vector3(1,1,1);
				Vector3 pos = mainContent.transform.position;
				// Cells are 109 units apart, and adding 49.5 centres the item in its cell. For
				// example, row 2, column 3 gives (376.5, -267.5).
				pos.x = j*109f + 49.5f;
				pos.y = -i*109f - 49.5f;
				rect.anchoredPosition = pos;
				rect.Rotate(new Vector3(0,0,degreeRotate));
				
				item = new GameItem(mainContent,i,j,"arrow",txt.Substring(1,1));
				item.mainGame = gameObject;
				item.arrowType = direction;
				
				mainContent.GetComponent<Button>().onClick.AddListener(() => 
				{									
					onClickArrow(item);
				});
			}
		}
		return item;
	}
	private GameItem newDestination(string txt,int i, int j)
	{
		GameItem item = null;
		GameObject mainContent = null;
		int degreeRotate = 0;
		
		if(txt == "aa")
		{
			mainContent = Instantiate(Destination1, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt == "bb")
		{
			mainContent = Instantiate(Destination2, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt == "cc")
		{
			mainContent = Instantiate(Destination3, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt == "dd")
		{
			mainContent = Instantiate(Destination4, transform.position, Quaternion.identity) as GameObject;
		}
		
		// Destinations sit on the board edge: row 0 is rotated 90 degrees, row 6 is rotated -90
		// degrees, and columns 0 and 6 are not rotated.
		if(i==0)
		{
			degreeRotate = 90;
		}
		else if(i==6)
		{
			degreeRotate = -90;
		}
		
		if(mainContent!=null)
		{
			mainContent.name = "destination_"+txt;
			mainContent.transform.SetParent(gameContent.transform);
			RectTransform rect = (RectTransform)mainContent.transform;
			rect.localScale = new Vector3(1,1,1);
			Vector3 pos = mainContent.transform.position;
			
			// Edge destinations are pulled toward the board. For example, row 0, column 2 gives
			// (267.5, -104), and row 6 gives y = -6*109 + 5 = -649.
			if(i==0)
			{
				pos.x = j*109f + 49.5f;
				pos.y = -104;
			}
			else if(i==6)
			{
				pos.x = j*109f + 49.5f;
				pos.y = -i*109f + 5f;
			}
			else if(j==0)
			{
				pos.x = 104;
				pos.y = -i*109f - 49.5f;
			}
			else if(j==6)
			{
				pos.x = j*109f - 5f;
				pos.y = -i*109f - 49.5f;
			}
			pos.z = 0;
			rect.anchoredPosition = pos;
			rect.Rotate(new Vector3(0,0,degreeRotate));
			
			item = new GameItem(mainContent,i,j,"destination",txt.Substring(1,1));
			item.destinationType = txt;
		}
		return item;
	}
	
	private GameItem newCombo(string txt, int i, int j)
	{
		//item: i= 1,2, t1,t2,t3, t4, t5, t6, t7, t8, t9, t10;
		GameItem item = null;
		GameObject mainContent = null;
		string directionDoor = "a";
		int degreeRotate = 0;		
		if(txt == "t1")
		{
			mainContent = Instantiate(Combo1, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt == "t2")
		{
			mainContent = Instantiate(Combo2, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt == "t3")
		{
			mainContent = Instantiate(Combo3, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt == "t11")
		{
			// t11 reuses the Combo3 prefab but with door direction "c", so it gets a different
			// rotation.
			mainContent = Instantiate(Combo3, transform.position, Quaternion.identity) as GameObject;
			directionDoor = "c";
		}
		else if(txt == "t4")
		{
			mainContent = Instantiate(Combo4, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt == "t5")
		{
			mainContent = Instantiate(Combo5, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt == "t6")
		{
			mainContent = Instantiate(Combo6, transform.position, Quaternion.identity) as GameObject;			
			directionDoor = "a";
		}
		else if(txt == "t7")
		{
			mainContent = Instantiate(Combo6, transform.position, Quaternion.identity) as GameObject;			
			directionDoor = "b";
		}
		else if(txt == "t8")
		{
			mainContent = Instantiate(Combo6, transform.position, Quaternion.identity) as GameObject;			
			directionDoor = "c";
		}
		else if(txt == "t9")
		{
			mainContent = Instantiate(Combo6, transform.position, Quaternion.identity) as GameObject;			
			directionDoor = "d";
		}
		else if(txt == "t10")
		{
			mainContent = Instantiate(Combo10, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt.Substring(0,2) == "i1")
		{
			mainContent = Instantiate(Comboi1, transform.position, Quaternion.identity) as GameObject;
		}
		else if(txt.Substring(0,2) == "i2")
		{
			mainContent = Instantiate(Comboi2, transform.position, Quaternion.identity) as GameObject;
		}		
		
		degreeRotate = GlobalVar.SharedInstance.getRotation(directionDoor);		
		if(mainContent!=null)
		{
			mainContent.name = "combo_"+txt;
			mainContent.transform.SetParent(gameContent.transform);
			RectTransform rect = (RectTransform)mainContent.transform;
			rect.localScale = new Vector3(1,1,1);
			Vector3 pos = mainContent.transform.position;
			pos.x = j*109f + 49.5f;
			pos.y = -i*109f - 49.5f;
			// Door pieces are pushed 10 units from the cell centre along their door direction, for
			// example t6 to the right and t7 downward.
			if(txt=="t6")
			{
				pos.x = pos.x +10;
			}
			else if(txt=="t7")
			{
				pos.y = pos.y -10;
			}
			else if(txt=="t8")
			{
				pos.x = pos.x - 10;
			}
			else if(txt=="t9")
			{
				pos.y = pos.y + 10;
			}
			rect.anchoredPosition = pos;
			rect.Rotate(new Vector3(0,0,degreeRotate));
			
			item = new GameItem(mainContent,i,j,"combo",directionDoor);
			item.comboType = txt;
			Debug.Log("new combo "+mainContent.GetComponent<Image>().depth.ToString());
			// Clicking a door plays the arrow sitting in the door's cell.
			if(txt == "t6" || txt == "t7" || txt == "t8" || txt == "t9")
			{
				mainContent.GetComponent<Button>().onClick.AddListener(() => 
				{
					onClickComboDoor(item);
				});
			}
			if(txt.Substring(0,2) == "i1" || txt.Substring(0,2) == "i2")
			{
				item.comboType = txt.Substring(0,2);
				// If the third character is not a digit, TryParse leaves groupID at 0.
				int.TryParse(txt.Substring(2,1), out item.groupID);
				item.isActive = true;
			}
		}
		return item;
	}
	
	private GameItem newBorder(string txt, int i, int j)
	{
		GameItem item = null;
		GameObject mainContent = null;
		
		if(txt == "00")
		{
			mainContent = Instantiate(Border, transform.position, Quaternion.identity) as GameObject;
		}
		if(mainContent!=null)
		{
			mainContent.name = "border_"+i.ToString()+"_"+j.ToString();
			mainContent.transform.SetParent(gameContent.transform);
			RectTransform rect = (RectTransform)mainContent.transform;
			rect.localScale = new Vector3(1,1,1);
			Vector3 pos = mainContent.transform.position;
			pos.x = j*109f + 49.5f;
			pos.y = -i*109f - 49.5f;
			pos.z = 0;
			rect.anchoredPosition = pos;
			
			item = new GameItem(mainContent,i,j,"border",txt.Substring(1,1));
		}
		return item;
	}
	private void onClickComboDoor(GameItem item)
	{
		// Looks up the arrow by the door's row and column in map; a door with no arrow in its cell
		// does nothing.
		GameItem arrow = map[item.row][item.col];
		if(arrow!=null)
		{
			onClickArrow(arrow);
		}
	}
	private void onClickArrow(GameItem item)
	{
		if(!isPauseGame)
		{
			// The 0.4 s pause is started before the move, so extra taps during the animation are
			// ignored.
			countDownResumPauseGame();
			onPlayArrow(item);
		}
	}
	private void onPlayArrow(GameItem item)
	{
		addMapBackup();
		// A single played arrow takes the map returned by nextMove, unlike playAllArrows, which
		// ignores the return value.
		map = item.nextMove(map, mapCombo, item.direction, 0.0f);
		checkWin();
	}
	public void onUpdateMap(List<List<GameItem>> m)
	{		
		map = m;
	}
	private void checkWin()
	{
		// isWinGame makes sure the scoring and popup run once per level, even if checkWin is
		// reached again.
		if(!isWinGame && GlobalVar.SharedInstance.countArrowWin == countDestination)
		{
			Debug.Log("WIN");
			star = GlobalVar.SharedInstance.getStarFromTimer(timeRemaining, GlobalVar.SharedInstance.levelSelected.idPackage);
			
			// Using a hint always gives zero stars and therefore zero coins.
			if(isUseHint)
			{
				star = 0;
			}

			int golds = 0;
			// Coins depend on the level's stored stars as read before updateLevel. Below 2 stored
			// stars, a 3-star result gives 5 and a 2-star result gives 2; at exactly 2 stored
			// stars, only a 3-star result gives 3; otherwise the reward is 0.
			if(GlobalVar.SharedInstance.levelSelected.star < 2)
			{
				if(star == 3)
				{
					golds = 5;
				}
				else if(star == 2)
				{
					golds = 2;
				}
			}
			else if(GlobalVar.SharedInstance.levelSelected.star == 2)
			{
				if(star == 3)
				{
					golds = 3;
				}
			}

			isWinGame = true;
			int isEndStep = 1;
			Database.SharedInstance.updateLog("Begin updateLevel:P= "+GlobalVar.SharedInstance.levelSelected.idPackage.ToString()+" L= "+GlobalVar.SharedInstance.levelSelected.id.ToString()+" star: "+star+"coins: "+golds.ToString());
			Database.SharedInstance.updateLevel(GlobalVar.SharedInstance.levelSelected,star, golds);
			postSyncData();
			
			// The unlock flag sent to the popup is 1 to advance normally, the package's isUnlock
			// when the next level is in another package, or 2 after the last level.
			if(levelCurrent<Database.SharedInstance.countAllLevel())
			{
				DBItemLevel levelTemp =	Database.SharedInstance.getLevel(levelCurrent+1);
				
				if(GlobalVar.SharedInstance.levelSelected.idPackage != levelTemp.idPackage)//last step of package
				{
					DBItemPackage packageTemp = Database.SharedInstance.getPackage(GlobalVar.SharedInstance.levelSelected.idPackage);	
					isEndStep = packageTemp.isUnlock;
				}
			
				if(isEndStep==1)
				{
					// levelCurrent only advances when the next level is reachable; levelBackup
					// still points at the level just won.
					levelCurrent++;
				}
				showPopupEndGame(star,golds,isEndStep);
			}
			else
			{
				showPopupEndGame(star,golds,2);
			}
		}
	}
	
	private void playAllArrows(String direction)
	{
		addMapBackup();
		
		List<GameItem> itemArrows = new List<GameItem>();
		
		for(int i=0;i<map.Count;i++)
		{
			for(int j=0;j<map[i].Count;j++)
			{
				GameItem item = map[i][j];
				// Matches on item.direction. The hint code matches on arrowType instead, which
				// newArrows set from the first character of the token.
				if(item!=null && item.type == "arrow" && item.direction == direction)
				{
					itemArrows.Add(item);
				}
			}
		}
		
		// Arrows are started in reverse of the row-major scan, from bottom-right to top-left, and
		// any arrow already animating or finished is skipped.
		for (int i=itemArrows.Count-1;i>=0;i--)
		{
			GameItem item = itemArrows[i];
			if(item != null && !item.isAnimating && !item.checkIsFinished())
			{
				// Each started arrow is counted here; arrowAnimationCompleted or
				// addArrowsIntoQueue later takes it off the count.
				animatingArrowsNumber++;
				item.nextMove(map, mapCombo, item.direction, 0.0f);
			}
		}
		Debug.Log("play all arrows "+animatingArrowsNumber.ToString());
		countDownResumPauseGame();
		checkWin();
	}
	private void countDownResumPauseGame()
	{
		isPauseGame = true;
		// Clears the pause after 0.4 s unless a CancelInvoke removes the pending call first.
		Invoke("onResumPauseGame",0.4f);
	}
	private void onResumPauseGame()
	{
		isPauseGame = false;
	}
	public void removeAllContent()
	{
		// Children are gathered first and destroyed afterwards rather than inside the transform
		// loop.
		ArrayList arrayList = new ArrayList();
		foreach (Transform child in gameContent.transform)
		{
			arrayList.Add(child.gameObject);	
		}
		foreach(GameObject child in arrayList)
		{
			Destroy (child);
		}
	}
	//Event
	private void addEvent()
	{
		btnHint.GetComponent<Button>().onClick.AddListener(() => 
		{									
			onClickButton("btn_hint");
		});
		btnSelectLevel.GetComponent<Button>().onClick.AddListener(() => 
		{									
			onClickButton("btn_level");
		});
		btnUndo.GetComponent<Button>().onClick.AddListener(() => 
		{									
			onClickButton("btn_undo");
		});
		btnReset.GetComponent<Button>().onClick.AddListener(() => 
		{									
			onClickButton("btn_reset");		
		});
		btnMute.GetComponent<Button>().onClick.AddListener(() => 
		{		
			onClickButton("btn_mute");					
		});
	}
	private void addMapBackup()
	{
		// A snapshot is pushed only when the board differs from the newest one, so a move that
		// changes nothing leaves no duplicate undo step.
		if(checkIsCanBackup())
		{
			GlobalVar.SharedInstance.mapUndo.Add(new MapUndo(map));
			if(GlobalVar.SharedInstance.mapUndo.Count >0)
			{
				btnUndo.GetComponent<Button>().enabled = true;
			}
		}
	}
	private bool checkIsCanBackup()
	{
		bool result = true;
		if(GlobalVar.SharedInstance.mapUndo.Count>0)
		{
			MapUndo mapTemp = GlobalVar.SharedInstance.mapUndo[GlobalVar.SharedInstance.mapUndo.Count-1];
			if(GlobalVar.SharedInstance.CompareTwoLists(map,mapTemp.map))
			{
				result = false;
			}
		}
		return result;
	}
	private void onClickButton(String btnName)
	{
		if(btnName.Equals("btn_hint"))
		{
			// 10 coins is the hint price; showHintGame deducts it once the info popup leads there.
			int coins = GlobalVar.SharedInstance.user.getGolds();
			if(coins >= 10)
			{
				popupAlertInfoHint.GetComponent<PopupAlertInfoHint>().show();
			}
			else
			{
				popupAlertNotHint.GetComponent<PopupAlertNotHint>().show();
			}
		}
		else if(btnName.Equals("btn_level"))
		{
			isPauseGame = true;
			popupQuitGame.GetComponent<PopupQuitGame>().show(false);
		}
		else if(btnName.Equals("btn_undo"))
		{
			// The button is turned off first and turned on again only while snapshots remain, so
			// an empty stack leaves undo disabled.
			btnUndo.GetComponent<Button>().enabled = false;
			if(GlobalVar.SharedInstance.mapUndo.Count > 0)
			{
				MapUndo mapTemp = GlobalVar.SharedInstance.mapUndo[GlobalVar.SharedInstance.mapUndo.Count - 1];
				GlobalVar.SharedInstance.mapUndo.RemoveAt(GlobalVar.SharedInstance.mapUndo.Count - 1);
				if(GlobalVar.SharedInstance.mapUndo.Count >0)
				{
					btnUndo.GetComponent<Button>().enabled = true;
				}
				if(mapTemp!=null)
				{
					Debug.Log("mapBackup");
					map = mapTemp.map;
					resetPositionItem();
					// The win counter is rebuilt from arrow positions because the restored board
					// may have fewer arrows at the edges.
					reCheckArrowWin();
				}
			}
		}
		else if(btnName.Equals("btn_reset"))
		{
			isPauseGame = true;
			popupResetGame.GetComponent<PopupResetGame>().show();
		}
		else if(btnName.Equals("btn_mute"))
		{
			GameObject GameMusic = GameObject.Find("GameMusic");
			if(GameMusic != null)
			{
				GameMusic.GetComponent<GameMusic>().toggleMusic();
			}
			checkStatusMusic();
		}
	}
	private void showPopupEndGame(int stars, int coins, int unlock)
	{
		// Cancels a pending unpause so the board stays locked behind the end popup.
		CancelInvoke("onResumPauseGame");
		isPauseGame = true;
		popupEndGame.GetComponent<PopupEndGame>().show(stars,coins,unlock);
	}
	private void showPopupRemindLogin()
	{
		isPauseGame = true;
		popupRemindLogin.GetComponent<PopupRemindLogin>().show();
	}
	private void reCheckArrowWin(){
		
		// An arrow counts toward the win when its row or column is on the outer edge that the
		// condition tests.
		GlobalVar.SharedInstance.countArrowWin = 0;
		for(int i=0;i<map.Count;i++)
		{
			for(int j=0;j<map[i].Count;j++)
			{
				GameItem item = map[i][j];
				if(item!=null && item.type == "arrow")
				{
					if(item.row ==0 || item.col ==0 || item.row ==7 || item.row == map[i].Count-1 || item.col == map[i].Count-1)
					{
						GlobalVar.SharedInstance.countArrowWin++;
					}
				}
			}
		}
	}
	
	private void resetPositionItem()
	{
		for(int i=0;i<map.Count;i++)
		{
			for(int j=0;j<map[i].Count;j++)
			{
				GameItem item = map[i][j];
				if(item!=null && item.type == "arrow")
				{					
					// checkRestoreComboi runs both before and after resetPosition, reading
					// item.row and item.col again on each call.
					item.checkRestoreComboi(mapCombo, map, item.row, item.col);
					item.resetPosition();
					item.checkRestoreComboi(mapCombo, map, item.row, item.col);
				}
			}
		}
	}
	
	public void resumGame(){
		isPauseGame = false;
	}
	public void continuesGame(){
		// Resumes after the login reminder, starting the timer that loadLevel skipped.
		startCountTime();
		isPauseGame = false;
	}
	
	private void checkStatusMusic()
	{
		bool isPlaying = false;
		GameObject GameMusic = GameObject.Find("GameMusic");
		if(GameMusic!=null)
		{
			isPlaying = GameMusic.GetComponent<GameMusic>().getIsPlaying();
		}
		if(isPlaying)
		{
			btnMute.GetComponent<Image>().sprite = spriteUnMute;  
		}
		else
		{
			btnMute.GetComponent<Image>().sprite = spriteMute;  
		}
	}
//Count time
	private void decreaseTimeRemaining(){
		// Counts elapsed time upward by one second on each repeat.
		timeRemaining ++;
		showTextTime();
	}
	private void timeElapsed(){

	}
	
	private void startCountTime(){
		// CancelInvoke with no arguments removes every pending Invoke on this component, including
		// onResumPauseGame and playWithHint.
		stopCountTime();
		timeRemaining = 0;
		InvokeRepeating("decreaseTimeRemaining", 1f, 1f);
	}
	
	private void stopCountTime(){
		CancelInvoke();
	}
	private void showTextTime(){
		// For example, 3725 s gives hour 1, remain1 125, min 2 and second 5, which is shown as
		// 01:02:05.
		int hour = Mathf.FloorToInt(timeRemaining/3600);
		int remain1 = timeRemaining - (hour*60*60);
		int min = Mathf.FloorToInt(remain1/60);
		int second = timeRemaining - (hour*60*60) - (min*60);
		lbTimeH.text = d2(hour);
		lbTimeM.text = d2(min);
		lbTimeS.text = d2(second);
	}
	private string d2(int i){
		// Pads single digits to two characters; values of 100 or more print all their digits.
		if(i<10){
			return "0"+i.ToString();
		}
		else return i.ToString();
	}
	public void showScreenInAppPurchase()
	{
		// The purchase callback adds the bought coins in the database and refreshes the name and
		// coin labels.
		InAppPurchase.showPurchase("coins", (int coins) => {
			Database.SharedInstance.updateCoinsForUser(coins);
			showCoins();
		});
	}
	public void showHintGame()
	{
		GlobalVar.SharedInstance.getUserCache();
		// The price is checked again against the freshly loaded cache, not only when the button is
		// pressed.
		if(GlobalVar.SharedInstance.user.getGolds()>=10)
		{
			GlobalVar.SharedInstance.user.setGolds(GlobalVar.SharedInstance.user.getGolds()-10);
			GlobalVar.SharedInstance.user.saveInfoToCache();
			showCoins();
			// The level restarts before the hint plays, and newGame resets isUseHint, so the flag
			// has to be set after this call.
			newGame();
			isUseHint = true;
			// The pause blocks player input during playback, while the hint steps call onPlayArrow
			// directly and are not affected by it.
			isPauseGame = true;
			listStepHint = Database.SharedInstance.loadHintLevel(GlobalVar.SharedInstance.levelSelected.id);
			Debug.Log("showHintGame");
			// Scheduled after newGame because newGame's startCountTime cancels every pending
			// Invoke.
			Invoke("playWithHint",1f);
		}
	}
	private void playWithHint()
	{
		Debug.Log("playWithHint");
		int i;
		int j;
		GameItem item;
		GameItem temp;
		string direction;
		string timeStep;
		float valueStep = 0.7f;
		// Plays one step per call and reschedules itself until the steps run out or no matching
		// arrow is found.
		if(listStepHint.Count>0)
		{		
			direction = listStepHint[0];
			timeStep = "0.7";
			//read content
			if(direction.Length>=2)
			{
				// The first character picks the arrow type, the second is skipped, and the rest is
				// the delay before the next step in seconds.
				timeStep = direction.Substring(2,direction.Length-2);
				direction = direction.Substring(0,1);
			}
			// If the text cannot be parsed, TryParse sets valueStep to 0, and a two-character step
			// has an empty remainder, so the next step comes at once.
			float.TryParse(timeStep, out valueStep);
			if(direction == "1")
			{
				direction = "a";
			} 
			else if(direction == "2")
			{
				direction = "b";
			}
			else if(direction == "3")
			{
				direction = "c";
			}
			else if(direction == "4")
			{
				direction = "d";
			}
			listStepHint.RemoveAt(0);
			item = null;
			// The item==null test ends the outer loop after the inner break, so the first
			// unfinished arrow of that type in row-major order is the one played.
			for(i=0;i<map.Count && item==null;i++)
			{
				for(j=0;j<map[i].Count;j++)
				{
					temp = map[i][j];
					if(temp!=null && temp.type == "arrow" && temp.arrowType == direction)
					{
						if(!temp.checkIsFinished())
						{
							item = temp;
							break;
						}
					}
				}
			}
			Debug.Log("listStepHint.Count "+listStepHint.Count.ToString());
			if(item!=null)
			{
				Debug.Log("item != null");
				onPlayArrow(item);
				// When no matching arrow is found, no further step is scheduled and playback
				// stops.
				if(listStepHint.Count>0)
					Invoke("playWithHint", valueStep);
			}
		}
	}
	//Sync data to server
	private void postSyncData()
	{
		GameObject ServerConnection = GameObject.Find("ServerConnection");
		string Email = GlobalVar.SharedInstance.user.getEmail();
		string Key = GlobalVar.SharedInstance.user.getKey();
		int Golds = GlobalVar.SharedInstance.user.getGolds();
		string levelBlob = Database.SharedInstance.getListLevels();
		// A sync is sent only when a ServerConnection object exists and the user has both an email
		// and a key.
		if(ServerConnection != null){	
			Debug.Log("postSyncData "+levelBlob);
			GlobalVar.SharedInstance.user.printCurrentCache();
			if(Email != string.Empty && Key != string.Empty){
				ServerConnection.GetComponent<ServerConnection>().postSyncData(gameObject, "callBackSyncData", Email, Key, Golds, levelBlob);
			}
		}
	}
	private void callBackSyncData(string data)
	{
		// An empty reply is skipped; otherwise only a status of "true" is logged.
		if(data != string.Empty){
			JSONObject jsonData = new JSONObject(data);
			if(jsonData["status"].ToString() == "true"){
				Debug.Log("Level select sync success");
			}
		}
	}

	public void addArrowsIntoQueue(GameItem arrow)
	{
		Debug.Log("add arrow into wait queue "+animatingArrowsNumber.ToString());
		animationQueue.Add (arrow);
		// A queued arrow no longer counts as animating, so the count can reach zero and let the
		// queue run.
		animatingArrowsNumber--;
	}

	public void proceedArrowsInQueue()
	{
		// The whole queue is drained in order, and each arrow is counted as animating again before
		// its nextMove.
		while (animationQueue.Count>0) 
		{
			animatingArrowsNumber++;
			Debug.Log("proceed arrows in queue "+animatingArrowsNumber.ToString());
			animationQueue[0].nextMove(map, mapCombo, animationQueue[0].direction, 0.0f);
			animationQueue.RemoveAt(0);
		}
	}

	//Called when arrow completed animation, decrement number of completed arrow.
	public void arrowAnimationCompleted()
	{
		animatingArrowsNumber--;
		Debug.Log ("arrow animation comeplted "+animatingArrowsNumber.ToString());
		// The count is clamped at zero before the queued arrows are replayed.
		if (animatingArrowsNumber<=0) 
		{
			animatingArrowsNumber = 0;
			proceedArrowsInQueue();//Proceed arrows in wait queue
		}
	}
}
