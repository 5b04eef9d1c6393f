/*
 * Moves one piece on a seven-by-seven board, since every bounds check stops at 7, and keeps a
 * shared map of cells in step with a UI RectTransform animated by LeanTween. nextMove tries to
 * step one cell, pushes any arrow ahead of it by calling nextMove on that arrow, enters a matching
 * destination, or hands over to checkCombo when mapCombo holds a tile in the target cell.
 * checkCombo applies the tile's effect: turning the arrow, sliding it one cell further, sending it
 * through a paired tile, or updating the state of an i1/i2 group. Before a push the map is copied
 * with DuplicateLists, and CompareTwoLists then decides whether the mover follows. addValBackup
 * and resetPosition keep per-piece stacks that undo uses.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arrows, combo tiles, destinations and borders all use this class, and the code tells them apart
/// only by the type string.
/// </summary>
public class GameItem {
	public string type;
	public string direction;
	public int row;
	public int col;
	/// <summary>
	/// Only a destination whose direction equals this value lets the arrow enter it.
	/// </summary>
	public string arrowType;
	public string comboType;
	public string destinationType;
	/// <summary>
	/// The item's own transform is moved and rotated; its first child's first child is the inner
	/// image that arrowAnimationGo slides.
	/// </summary>
	public GameObject objectItem;
	/// <summary>
	/// Must carry a PlayGameSreen component, because finished tweens and blocked pushes are
	/// reported to it.
	/// </summary>
	public GameObject mainGame;

	/// <summary>
	/// Scratch value that holds the last computed tween target; it is overwritten before each use.
	/// </summary>
	Vector3 PositionEnd;
	/// <summary>
	/// These three lists are parallel stacks. addValBackup pushes to all three at once, and
	/// resetPosition pops one entry from each.
	/// </summary>
	List<int> rowBackup = new List<int>();
	List<int> colBackup = new List<int>();
	List<string> directionBackup = new List<string>();

	/// <summary>
	/// Extra delay added to every tween scheduled during one nextMove call. It is set from that
	/// call's dl argument and reset to 0 before the call returns.
	/// </summary>
	float delayMove = 0;
	bool isFinished = false;

	/// <summary>
	/// True while a position tween is running. nextMove reads it so that an arrow pushing into a
	/// moving arrow waits in the screen's queue.
	/// </summary>
	public bool isAnimating;

	public bool isActive = true;
	/// <summary>
	/// Links i1 tiles to the i2 tile of the same group; findCombo matches on it.
	/// </summary>
	public int groupID = 0;
	public GameItem (GameObject obj, int i, int j, string t, string direc) {
		objectItem = obj;
		row = i;
		col = j;
		type = t;
		direction = direc;
		isFinished = false;
		isActive = true;
		groupID = 0;
		isAnimating = false;
	}

	/// <summary>
	/// The constructor resets isActive, groupID and isAnimating, so the copy does not inherit them.
	/// The backup stacks start empty. objectItem is a reference, so both items drive the same
	/// GameObject.
	/// </summary>
	public GameItem clone() {
		GameItem newItem = new GameItem(objectItem, row, col, type, direction);
		newItem.arrowType = this.arrowType;
		newItem.comboType = this.comboType;
		newItem.objectItem = this.objectItem;
		newItem.destinationType = this.destinationType;
		newItem.isFinished = this.isFinished;
		return newItem;
	}

	/// <summary>
	/// Scales the object uniformly over 0.05s after a 0.1s delay. A scale of 0 hides it, and the i1
	/// logic passes fractions for partial states.
	/// </summary>
	public void setActive(bool active, float scaleVal){
		isActive = active;
		Debug.Log ("scaleVal");
		Debug.Log (scaleVal);
		LeanTween.scale (objectItem.gameObject, new Vector3 (scaleVal, scaleVal, scaleVal), 0.05f).setDelay (0.1f);
	}

	/// <summary>
	/// Records the current cell and direction so that one later resetPosition can restore them.
	/// </summary>
	public void addValBackup(){
		directionBackup.Add (direction);
		colBackup.Add (col);
		rowBackup.Add (row);
	}

	public bool checkIsFinished() {
		return this.isFinished;
	}

	/// <summary>
	/// Steps the direction a→b→c→d→a and tweens the rotation to match. The map is returned
	/// unchanged.
	/// </summary>
	public List<List<GameItem>> turnClockwise(List<List<GameItem>> map, List<List<GameItem>> mapCombo, string direc) {
		if (this.direction == "a") {
			this.direction = "b";
		}
		else if (this.direction == "b") {
			this.direction = "c";
		}
		else if (this.direction == "c") {
			this.direction = "d";
		}
		else if (this.direction == "d") {
			this.direction = "a";
		}

		int rotation = GlobalVar.SharedInstance.getRotation(this.direction);
		this.rotationObj(rotation);

		return map;
	}

	/// <summary>
	/// Pops the newest snapshot from each stack. An empty stack leaves its value as it is. The
	/// result is applied at once, without a tween.
	/// </summary>
	public void resetPosition(){
		this.isFinished = false;

		if (colBackup.Count > 0) {
			this.col = colBackup[colBackup.Count - 1];
			colBackup.RemoveAt (colBackup.Count - 1);
		}
		if (rowBackup.Count > 0) {
			this.row = rowBackup[rowBackup.Count - 1];
			rowBackup.RemoveAt (rowBackup.Count - 1);
		}
		if (directionBackup.Count > 0) {
			this.direction = directionBackup[directionBackup.Count - 1];
			directionBackup.RemoveAt (directionBackup.Count - 1);
		}

		// The cell centre is col*109+49.5 across and −(row*109+49.5) down. For example, row 3 and
		// col 2 give (267.5, −376.5).
		this.PositionEnd = new Vector3(this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
		RectTransform itemTrans = (RectTransform) this.objectItem.gameObject.transform;
		itemTrans.anchoredPosition = this.PositionEnd;

		int rotation = GlobalVar.SharedInstance.getRotation(this.direction);
		Quaternion target = Quaternion.Euler(0f, 0f, rotation);
		// A maximum step of 360 degrees always reaches the target, so this acts as a direct snap.
		itemTrans.rotation = Quaternion.RotateTowards(itemTrans.rotation, target, 360f);
	}

	/// <summary>
	/// Tries one step in direc ("a" is col−1, "b" is row−1, "c" is col+1, "d" is row+1) and returns
	/// the possibly replaced map. Only arrows move. dl delays all the tweens this call schedules,
	/// which is how chained pushes animate one after another.
	/// </summary>
	public List<List<GameItem>> nextMove(List<List<GameItem>> map, List<List<GameItem>> mapCombo, string direc, float dl = 0) {
		if (type != "arrow") {
			return map;
		}
		delayMove = dl;

		int newRow = row;
		int newCol = col;
		int currentRow = row;
		int currentCol = col;
		if (direc == "a") {
			if (col - 1 >= 0) {
				newRow = row;
				newCol = col - 1;
			}
		} else if (direc == "b") {
			if (row - 1 >= 0) {
				newRow = row - 1;
				newCol = col;
			}
		} else if (direc == "c") {
			if (col + 1 < 7) {
				newRow = row;
				newCol = col + 1;
			}
		} else if (direc == "d") {
			if (row + 1 < 7) {
				newRow = row + 1;
				newCol = col;
			}
		}
		// The step leaves the 0..6 range, or direc is not one of the four codes, so nothing
		// changes and checkRestoreComboi is skipped.
		if (newRow == row && newCol == col) {
			delayMove = 0;
			return map;
		}

		GameItem combo = mapCombo [newRow] [newCol];
		GameItem it = map [newRow] [newCol];
		//check if next move is out direction of arrow
		bool checkOutDirect = false;
		// When the arrow sits on a t6–t9 tile and moves against that tile's direction, the tile is
		// evaluated again from the current cell instead of from the target cell.
		GameItem arrowItem = mapCombo [row] [col];
		if (arrowItem != null) {
			if (arrowItem.comboType == "t6" || arrowItem.comboType == "t7" || arrowItem.comboType == "t8" || arrowItem.comboType == "t9") {
				if ((arrowItem.direction == "a" && direc == "c") 
					|| (arrowItem.direction == "b" && direc == "d")
					|| (arrowItem.direction == "c" && direc == "a")
					|| (arrowItem.direction == "d" && direc == "b")) {
					checkOutDirect = true;
				} 
			}
		}
			
		if (checkOutDirect) {
			map = this.checkCombo (arrowItem, it, map, mapCombo, row, col, direc);
		} else if (combo != null && it == null) {
			map = checkCombo (combo, it, map, mapCombo, newRow, newCol, direc);
		} else if (it == null) {
			map [this.row] [this.col] = null;
			map [newRow] [newCol] = this;

			this.row = newRow;
			this.col = newCol;

			this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
			setPositionObj (PositionEnd);
		} else if (it.type != "border") {
			if (it.type == "arrow") {
				// The arrow ahead is still sliding, so this one is queued with the screen and
				// retried later rather than pushed now.
				if (it.isAnimating) {
					mainGame.GetComponent<PlayGameSreen> ().addArrowsIntoQueue (this);
					return map;
				}
				//copy map for check after
				List<List<GameItem>> backupMap = GlobalVar.SharedInstance.DuplicateLists(map);

				map = it.nextMove (map, mapCombo, direc);
				//compare two map here
				bool checkAgain = GlobalVar.SharedInstance.CompareTwoLists(map, backupMap);
				// The mover follows only when the push changed something. If the arrow ahead was
				// stuck, this one stays as well.
				if (!checkAgain) {
					backupMap = GlobalVar.SharedInstance.DuplicateLists (map);

					// it is read again because the push may have emptied or refilled the target
					// cell.
					it = map [newRow] [newCol];
					map = this.checkCombo (combo, it, map, mapCombo, newRow, newCol, direc);
					checkAgain = GlobalVar.SharedInstance.CompareTwoLists (map, backupMap);
					// No combo effect applied at the target, so a plain move into the freed cell
					// is done here.
					if (checkAgain) {
						map [newRow] [newCol] = this;
						map [row] [col] = null;

						row = newRow;
						col = newCol;

						this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
						setPositionObj (PositionEnd);
					}
				}

			} else if (it.type == "destination") {

				// A wrong-type destination blocks the arrow. A match counts a win, marks this
				// arrow finished and moves it onto the destination cell.
				if (it.direction == this.arrowType) {					
					GlobalVar.SharedInstance.countArrowWin++;
					this.isFinished = true;
					GameObject gameMusic = GameObject.Find("GameMusic");
					if (gameMusic != null){
						gameMusic.GetComponent<GameMusic> ().playCollectedSound ();
					}
					map [newRow] [newCol] = this;
					map [row] [col] = null;

					row = newRow;
					col = newCol;

					this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
					setPositionObj (PositionEnd);
				}

			} else {
				// Any type other than border, arrow or destination is overwritten in the map by
				// the arrow.
				map [newRow] [newCol] = this;
				map [row] [col] = null;

				row = newRow;
				col = newCol;

				this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
				setPositionObj (PositionEnd);
			}

		}
		delayMove = 0;
		// Runs only on paths that reach the end. It recomputes the i1 group of the cell the arrow
		// started in, which can free an i2 tile once the arrow has left.
		checkRestoreComboi (mapCombo, map, currentRow, currentCol);
		return map;
	}

	/// <summary>
	/// Applies combo's effect to this arrow entering cell (i, j). It returns the updated map, and
	/// this method's recursive pushes can change map. A null combo or an unknown comboType leaves
	/// the map unchanged.
	/// </summary>
	List<List<GameItem>> checkCombo(GameItem combo, GameItem it, List<List<GameItem>> map, List<List<GameItem>> mapCombo, int i, int j, string direc) {
		if (combo != null) {
			if (combo.comboType == "t1") {

				// t1 moves the arrow in and steps its direction forward one place, with the same
				// cycle as turnClockwise.
				map [this.row] [this.col] = null;
				map [i] [j] = this;

				this.row = i;
				this.col = j;

				if (this.direction == "a") {
					this.direction = "b";
				} else if (this.direction == "b") {
					this.direction = "c";
				} else if (this.direction == "c") {
					this.direction = "d";
				} else if (this.direction == "d") {
					this.direction = "a";
				}

				this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
				setPositionObj (PositionEnd);

				int rotation = GlobalVar.SharedInstance.getRotation (this.direction);
				rotationObj (rotation);
			} else if (combo.comboType == "t2") {

				// t2 moves the arrow in and steps its direction the opposite way, for example "a"
				// becomes "d".
				map [this.row] [this.col] = null;
				map [i] [j] = this;

				this.row = i;
				this.col = j;

				if (this.direction == "a") {
					this.direction = "d";
				} else if (this.direction == "b") {
					this.direction = "a";
				} else if (this.direction == "c") {
					this.direction = "b";
				} else if (this.direction == "d") {
					this.direction = "c";
				}

				this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
				setPositionObj (PositionEnd);
				int rotation = GlobalVar.SharedInstance.getRotation (this.direction);
				rotationObj (rotation);
			} else if (combo.comboType == "t3") {

				// t3 pushes the arrow one cell further down (row i+1). A piece there is pushed
				// with "d" and a 0.3s delay, and the arrow follows only if the push left
				// CompareTwoLists false. At the bottom edge the arrow does not move at all.
				List<List<GameItem>> backupMap = GlobalVar.SharedInstance.DuplicateLists(map);
				bool checkAgain = false;


				if (i + 1 < 7) {
					it = map [i + 1] [j];

					if (it != null) {
						map = it.nextMove (map, mapCombo, "d", 0.3f);
						checkAgain = GlobalVar.SharedInstance.CompareTwoLists(map, backupMap);
					}

					if (!checkAgain) {
						i = i + 1;
						map [i] [j] = this;
						map [this.row] [this.col] = null;

						this.row = i;
						this.col = j;

						// There are two tweens: first to the tile's cell (i−1 after the
						// increment), then 0.3s later to the final cell, so the arrow visibly
						// passes over the tile.
						this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, -(i - 1) * 109f - 49.5f, 0);
						setPositionObj (PositionEnd);

						this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, -(i) * 109f - 49.5f, 0);
						setPositionObj (PositionEnd, 0.3f);
					}
				}
			} else if (combo.comboType == "t11") {
				// Same as t3 but upward, pushing with "b". The first tween lands on row i+1, which
				// is the tile's row after the decrement.
				List<List<GameItem>> backupMap = GlobalVar.SharedInstance.DuplicateLists(map);
				bool checkAgain = false;


				if (i - 1 >= 0) {
					it = map [i - 1] [j];

					if (it != null) {
						map = it.nextMove (map, mapCombo, "b", 0.3f);
						checkAgain = GlobalVar.SharedInstance.CompareTwoLists(map, backupMap);
					}

					if (!checkAgain) {
						i = i - 1;
						map [i] [j] = this;
						map [this.row] [this.col] = null;

						this.row = i;
						this.col = j;

						this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, -(i + 1) * 109f - 49.5f, 0);
						setPositionObj (PositionEnd);

						this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, -(i) * 109f - 49.5f, 0);
						setPositionObj (PositionEnd, 0.3f);
					}
				}
			} else if (combo.comboType == "t4") {
				// Same pattern to the left, pushing with "a". The first tween goes to col+1, the
				// tile's column.
				List<List<GameItem>> backupMap = GlobalVar.SharedInstance.DuplicateLists(map);
				bool checkAgain = false;


				if (j - 1 >= 0) {
					it = map [i] [j - 1];

					if (it != null) {
						map = it.nextMove (map, mapCombo, "a", 0.3f);
						checkAgain = GlobalVar.SharedInstance.CompareTwoLists(map, backupMap);
					}

					if (!checkAgain) {
						j = j - 1;
						map [i] [j] = this;
						map [this.row] [this.col] = null;

						this.row = i;
						this.col = j;

						this.PositionEnd = new Vector3 ((this.col + 1) * 109f + 49.5f, - i * 109f - 49.5f, 0);
						setPositionObj (PositionEnd);

						this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - i * 109f - 49.5f, 0);
						setPositionObj (PositionEnd, 0.3f);
					}
				}
			} else if (combo.comboType == "t10") {
				// Same pattern to the right, pushing with "c".
				List<List<GameItem>> backupMap = GlobalVar.SharedInstance.DuplicateLists(map);
				bool checkAgain = false;


				if (j + 1 < 7) {
					it = map [i] [j + 1];

					if (it != null) {
						map = it.nextMove (map, mapCombo, "c", 0.3f);
						checkAgain = GlobalVar.SharedInstance.CompareTwoLists(map, backupMap);
					}
					if (!checkAgain) {
						j = j + 1;
						map [i] [j] = this;
						map [this.row] [this.col] = null;

						this.row = i;
						this.col = j;

						this.PositionEnd = new Vector3 ((this.col - 1) * 109f + 49.5f, - i * 109f - 49.5f, 0);
						setPositionObj (PositionEnd);

						this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - i * 109f - 49.5f, 0);
						setPositionObj (PositionEnd, 0.3f);
					}
				}
			} else if (combo.comboType == "t5") {
				// t5 moves the arrow in and reverses its direction: a↔c, b↔d.
				map [this.row] [this.col] = null;
				map [i] [j] = this;

				this.row = i;
				this.col = j;

				if (this.direction == "a") {
					this.direction = "c";
				} else if (this.direction == "b") {
					this.direction = "d";
				} else if (this.direction == "c") {
					this.direction = "a";
				} else if (this.direction == "d") {
					this.direction = "b";
				}

				this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
				setPositionObj (PositionEnd);
				int rotation = GlobalVar.SharedInstance.getRotation (this.direction);
				rotationObj (rotation);
			} else if (combo.comboType == "t6" || combo.comboType == "t7" || combo.comboType == "t8" || combo.comboType == "t9") {
				// Paired tiles. An arrow enters only from the sides listed below, is carried to
				// the tile that getComboReversal returns, and leaves from there.
				string directionComboOut = direc;
				bool checkDirect = false;
				string typeInOut = "bang";

				//restrict direction of this combo
				if (combo.comboType == "t6") {
					// t6 accepts "a" from the cell to its right (col+1), tagged "bang", or "c"
					// from the tile's own cell, tagged "mui_ten". t7, t8 and t9 follow the same
					// pattern along their own axes.
					if (direc == "a" && this.row == combo.row && this.col == combo.col + 1) {
						checkDirect = true;
						typeInOut = "bang";
					} else if (direc == "c" && this.row == combo.row && this.col == combo.col) {
						checkDirect = true;
						typeInOut = "mui_ten";
					}
				} else if (combo.comboType == "t7") {
					if (direc == "b" && this.row == combo.row + 1 && this.col == combo.col) {
						checkDirect = true;
						typeInOut = "bang";
					} else if (direc == "d" && this.row == combo.row && this.col == combo.col) {
						checkDirect = true;
						typeInOut = "mui_ten";
					}
				} else if (combo.comboType == "t8") {
					if (direc == "a" && this.row == combo.row && this.col == combo.col) {
						checkDirect = true;
						typeInOut = "mui_ten";
					} else if (direc == "c" && this.row == combo.row && this.col == combo.col - 1) {
						checkDirect = true;
						typeInOut = "bang";
					}
				} else if (combo.comboType == "t9") {
					if (direc == "b" && this.row == combo.row && this.col == combo.col) {
						checkDirect = true;
						typeInOut = "mui_ten";
					} else if (direc == "d" && this.row == combo.row - 1 && this.col == combo.col) {
						checkDirect = true;
						typeInOut = "bang";
					}
				}

				if (checkDirect) {
					//get combo reversal
					GameItem otherCombo = GlobalVar.SharedInstance.getComboReversal (combo, mapCombo);
					// When the arrow moves along its own facing, its facing becomes the exit
					// direction; otherwise it keeps its facing.
					string directionNext = direc;

					if (otherCombo != null) {
						// The partner's type and the entry tag choose the exit cell and the push
						// direction. For example, a t6 partner with "bang" exits at the partner's
						// own cell moving "a", and with "mui_ten" exits at its col+1 moving "c".
						if (otherCombo.comboType == "t6") {
							if (typeInOut == "bang") {									
								directionComboOut = "a";
								j = otherCombo.col;
								i = otherCombo.row;
								if (direc == this.direction) {
									directionNext = "a";
								}
							} else if (typeInOut == "mui_ten") {									
								directionComboOut = "c";
								j = otherCombo.col + 1;
								i = otherCombo.row;
								if (direc == this.direction) {
									directionNext = "c";
								}
							}
						} else if (otherCombo.comboType == "t7") {
							if (typeInOut == "bang") {									
								directionComboOut = "b";
								j = otherCombo.col;
								i = otherCombo.row;
								if (direc == this.direction) {
									directionNext = "b";
								}
							} else if (typeInOut == "mui_ten") {									
								directionComboOut = "d";
								j = otherCombo.col;
								i = otherCombo.row + 1;
								if (direc == this.direction) {
									directionNext = "d";
								}
							}
						} else if (otherCombo.comboType == "t8") {
							if (typeInOut == "bang") {									
								directionComboOut = "c";
								j = otherCombo.col;
								i = otherCombo.row;
								if (direc == this.direction) {
									directionNext = "c";
								}
							} else if (typeInOut == "mui_ten") {									
								directionComboOut = "a";
								j = otherCombo.col - 1;
								i = otherCombo.row;
								if (direc == this.direction) {
									directionNext = "a";
								}
							}
						} else if (otherCombo.comboType == "t9") {
							if (typeInOut == "bang") {									
								directionComboOut = "d";
								j = otherCombo.col;
								i = otherCombo.row;
								if (direc == this.direction) {
									directionNext = "d";
								}
							} else if (typeInOut == "mui_ten") {									
								directionComboOut = "b";
								j = otherCombo.col;
								i = otherCombo.row - 1;
								if (direc == this.direction) {
									directionNext = "b";
								}
							}
						}

						List<List<GameItem>> backupMap = GlobalVar.SharedInstance.DuplicateLists (map);
						bool checkAgain = false;
						// The exit cell is pushed first, with a 0.4s delay, so the arrow can
						// arrive there. If that push leaves the map unchanged, the whole jump is
						// cancelled.
						GameItem it1 = map [i] [j];
						// check if new position can move forward
						if (it1 != null) {
							Debug.Log ("A1: " + this.direction + " " + this.arrowType);
							map = it1.nextMove (map, mapCombo, directionComboOut, 0.4f);
							Debug.Log ("A2: " + this.direction + " " + this.arrowType);
							checkAgain = GlobalVar.SharedInstance.CompareTwoLists (map, backupMap);
						}
						if (!checkAgain) {
							string directionArrowNext = this.direction;
							if (direc == this.direction) {
								directionArrowNext = directionNext;
							}
							Debug.Log ("B1: direc:" + direc + " directionComboOut:" + directionComboOut + " direction:" + this.direction + " directionBK:" + directionNext);
							// Must run before this.direction changes, because arrowAnimationGo
							// reads the old facing to choose its enter offset.
							this.arrowAnimationGo (this.objectItem, direc, directionComboOut, directionArrowNext);
							if (direc == this.direction) {
								this.direction = directionNext;
							}

							map [this.row] [this.col] = null;
							map [i] [j] = this;

							this.row = i;
							this.col = j;

							this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
							// The outer object jumps to the exit cell after 0.3s with 0.01s
							// tweens, while the inner image hides the jump.
							this.setPositionObjNoTween (PositionEnd, 0.3f);

							int rotation = GlobalVar.SharedInstance.getRotation (this.direction);
							this.rotationObjNoTween (rotation, 0.3f);

							GameObject bgContainer = this.objectItem.gameObject.transform.GetChild(0).gameObject;
							GameObject arrowImage = bgContainer.transform.GetChild(0).gameObject;
							PositionEnd = new Vector3 (0, 0, 0);
							RectTransform arrowImageTrans = (RectTransform)arrowImage.transform;
							arrowImageTrans.localScale = new Vector3 (1, 1, 1);

							Debug.Log ("start check combo animation");
							// After 0.4s the inner image slides back to its centre. The lambda
							// runs after this method has returned, so reassigning map inside it
							// cannot reach the caller; onUpdateMap hands the new map to the screen
							// instead.
							LeanTween.move (arrowImageTrans, PositionEnd, 0.2f).setDelay(0.4f).setOnComplete (() => {
								Debug.Log ("Check combo aniamtion end");
								if (typeInOut != "bang") {
									// For a "mui_ten" exit, the tile under the exit cell is
									// applied in turn, which allows chained jumps.
									map = map [i] [j].checkCombo (mapCombo [i] [j], it, map, mapCombo, i, j, direction);

									if (mainGame != null) {
										mainGame.GetComponent<PlayGameSreen> ().onUpdateMap (map);
									}
								}
								mainGame.GetComponent<PlayGameSreen> ().arrowAnimationCompleted();
							});
						}
					}
				} else {
					// A wrong entry side: the arrow is placed on the tile's cell and tweened to
					// the tile's position without being carried to the partner.
					map [i] [j] = this;
					map [this.row] [this.col] = null;

					this.row = i;
					this.col = j;
					this.PositionEnd = new Vector3 (combo.col * 109f + 49.5f, - combo.row * 109f - 49.5f, 0);
					setPositionObj (PositionEnd);
				}
			} else if (combo.comboType == "i1") {
				// i1 is passable. The arrow is placed before the group is counted, so this arrow
				// already counts as occupying its i1 cell.
				map [this.row] [this.col] = null;
				map [i] [j] = this;

				this.row = i;
				this.col = j;

				this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
				setPositionObj (PositionEnd);
				int rotation = GlobalVar.SharedInstance.getRotation (this.direction);
				rotationObj (rotation);

				// The i2 tile is updated only when exactly one exists in the group. When all i1
				// cells are covered it is hidden (scale 0). Otherwise it is scaled by the free
				// fraction: 4 tiles with 1 covered give (4−1)/4 = 0.75.
				List<GameItem> arrI2 = findCombo (mapCombo, "i2", combo.groupID);
				List<GameItem> arrI1 = findCombo (mapCombo, "i1", combo.groupID);
				if (arrI2.Count == 1) {
					int countI1Ava = getCountComboi1Available (arrI1, map);
					if (arrI1.Count - countI1Ava == 0) {
						arrI2 [0].setActive (false, 0);
					} else {
						float scale = (arrI1.Count - countI1Ava) * 1.0f / arrI1.Count;
						arrI2 [0].setActive (true, scale);
					}
				}

			} else if (combo.comboType == "i2") {
				// An i2 tile lets the arrow in only after setActive(false, ...) has cleared
				// isActive; while it is active it blocks.
				if (combo.isActive == false) {
					map [this.row] [this.col] = null;
					map [i] [j] = this;

					this.row = i;
					this.col = j;

					this.PositionEnd = new Vector3 (this.col * 109f + 49.5f, - this.row * 109f - 49.5f, 0);
					setPositionObj (PositionEnd);
					int rotation = GlobalVar.SharedInstance.getRotation (this.direction);
					rotationObj (rotation);
				}

			}
		}
		return map;
	}

	/// <summary>
	/// Full scan of mapCombo for combo tiles with the given comboType and group. It returns an
	/// empty list when none match.
	/// </summary>
	List<GameItem> findCombo(List<List<GameItem>> mapCombo, string type, int group_id){		
		List<GameItem> items = new List<GameItem>();
		int r = 0;
		int c = 0;
		for (r = 0; r < mapCombo.Count; r++) {
			for (c = 0; c < mapCombo[r].Count; c++) {
				GameItem cb = mapCombo [r] [c];
				if (cb != null && cb.type == "combo" && cb.comboType == type && cb.groupID == group_id) {
					items.Add (cb);
				}
			}
		}
		return items;
	}

	/// <summary>
	/// Counts the tiles in list whose cell in map holds a piece. Rows and cols are read from the
	/// tile fields.
	/// </summary>
	int getCountComboi1Available(List<GameItem> list, List<List<GameItem>> map) {
		int result = 0;
		for (int i = 0; i < list.Count; i++) {
			GameItem combo = list [i];
			GameItem it = map [combo.row] [combo.col];
			if (it != null) {
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// Runs the same i2 recount as the i1 case of checkCombo. Called with the cell an arrow has
	/// just left, it raises the i2 scale as i1 cells become free.
	/// </summary>
	public void checkRestoreComboi(List<List<GameItem>> mapCombo, List<List<GameItem>> map, int r, int c) {
		GameItem cb = mapCombo [r] [c];
		if (cb != null && cb.type == "combo" && cb.comboType == "i1") {
			List<GameItem> arrI2 = findCombo (mapCombo, "i2", cb.groupID);
			List<GameItem> arrI1 = findCombo (mapCombo, "i1", cb.groupID);
			if (arrI2.Count == 1) {
				int countI1Ava = getCountComboi1Available (arrI1, map);
				if (arrI1.Count - countI1Ava == 0) {
					arrI2 [0].setActive(false, 0);
				} else {
					float scale = (arrI1.Count - countI1Ava) * 1.0f / arrI1.Count;
					arrI2 [0].setActive(true, scale);
				}
			}
		}
	}

	/// <summary>
	/// Slides the inner arrow image toward the side the arrow enters from, then jumps it to the
	/// exit side. The later 0.4s tween in checkCombo brings it back to centre, so the arrow appears
	/// to pass through the pair.
	/// </summary>
	void arrowAnimationGo(GameObject obj, string directionNext, string directionEnd, string directionArrowNext) {
		int rotationOld = 0, rotationNew = 0, rotationNext = 0, rotationEnd = 0;
		int angleEnter = 0, angleExit = 0;
		rotationOld = GlobalVar.SharedInstance.getRotation (this.direction);
		rotationNew = GlobalVar.SharedInstance.getRotation (directionNext);
		rotationNext = GlobalVar.SharedInstance.getRotation (directionArrowNext);
		rotationEnd = GlobalVar.SharedInstance.getRotation (directionEnd);
		// Both angles are differences of getRotation values. Equal directions give 0, which maps
		// to (−99,0,0) on entry and (99,0,0) on exit. Any angle not listed leaves the zero offset.
		angleEnter = rotationOld - rotationNew;
		angleExit = rotationNext - rotationEnd;
		Debug.Log ("arrowAnimationGo: " + this.direction + " : " + directionNext + " directionEnd: " + directionEnd + " angleEnter: " + angleEnter + " angleExit: " + angleExit);
		GameObject bgContainer = this.objectItem.gameObject.transform.GetChild(0).gameObject;
		GameObject arrowImage = bgContainer.transform.GetChild(0).gameObject;

		Vector3 positionExit = new Vector3 (0, 0, 0);
		Vector3 positionEnter = new Vector3 (0, 0, 0);
		if (angleEnter == 0) {
			positionEnter = new Vector3 (-99, 0, 0);
		} else if (angleEnter == 90) {
			positionEnter = new Vector3 (0, 99, 0);
		} else if (angleEnter == -90) {
			positionEnter = new Vector3 (0, -99, 0);
		} else if (angleEnter == 180) {
			positionEnter = new Vector3 (99, 0, 0);
		} else if (angleEnter == -180) {
			positionEnter = new Vector3 (99, 0, 0);
		} else if (angleEnter == 270) {
			positionEnter = new Vector3 (0, -99, 0);
		} else if (angleEnter == -270) {
			positionEnter = new Vector3 (0, 99, 0);
		} 

		if (angleExit == 0) {
			positionExit = new Vector3 (99, 0, 0);
		} else if (angleExit == 90) {
			positionExit = new Vector3 (0, -99, 0);
		} else if (angleExit == -90) {
			positionExit = new Vector3 (0, 99, 0);
		} else if (angleExit == 180) {
			positionExit = new Vector3 (-99, 0, 0);
		} else if (angleExit == -180) {
			positionExit = new Vector3 (-99, 0, 0);
		} else if (angleExit == 270) {
			positionExit = new Vector3 (0, 99, 0);
		} else if (angleExit == -270) {
			positionExit = new Vector3 (0, -99, 0);
		} 

		RectTransform arrowImageTrans = (RectTransform)arrowImage.transform;


		arrowImageTrans.localScale = new Vector3 (1, 1, 1);
		this.isAnimating = true;
		Debug.Log ("arrow animation go");

		// isAnimating stays true through both tweens. The 0.001s second tween acts as a jump, and
		// its completion clears the flag.
		LeanTween.move (arrowImageTrans, positionEnter, 0.2f).setOnComplete (() => {
			Debug.Log("Arrow animation go end, start another one");

			arrowImageTrans.localScale = new Vector3 (1, 1, 1);

			LeanTween.move (arrowImageTrans, positionExit, 0.001f).setOnComplete (() => {
				this.isAnimating = false;
			});

		});

	}

	/// <summary>
	/// Returns the inner image of obj to its centre over 0.3s after delay. It overwrites
	/// PositionEnd as a side effect.
	/// </summary>
	void arrowAnimationBack(GameObject obj, float delay = 0.3f) {
		GameObject bgContainer = obj.gameObject.transform.GetChild (0).gameObject;
		GameObject arrowImage = bgContainer.transform.GetChild (0).gameObject;
		PositionEnd = new Vector3 (0, 0, 0);
		RectTransform arrowImageTrans = (RectTransform)arrowImage.transform;
		arrowImageTrans.localScale = new Vector3 (1, 1, 1);
		LeanTween.move (arrowImageTrans, PositionEnd, 0.3f).setDelay(delay);
	}

	/// <summary>
	/// The delay includes delayMove, so a rotation during a chained push starts after the pushes
	/// ahead of it.
	/// </summary>
	void rotationObj(int rotation, float delay = 0.2f) {
		LeanTween.rotateZ(this.objectItem.gameObject, rotation, 0.1f).setDelay (delay + delayMove);
	}
	/// <summary>
	/// A 0.01s rotation, used where the change must look instant after the delay.
	/// </summary>
	void rotationObjNoTween(int rotation, float delay = 0.2f) {
		LeanTween.rotateZ(this.objectItem.gameObject, rotation, 0.01f).setDelay (delay + delayMove);
	}

	/// <summary>
	/// Each call plays the move sound if a GameMusic object exists. It resets scale to 1 before
	/// moving, and reports completion to PlayGameSreen when the 0.2s tween ends.
	/// </summary>
	void setPositionObj(Vector3 position, float delay = 0) {
		this.isAnimating = true;

		//check sound
		GameObject gameMusic = GameObject.Find("GameMusic");
		if (gameMusic != null){
			gameMusic.GetComponent<GameMusic> ().playMoveSound ();
		}
		RectTransform itemTrans = (RectTransform) this.objectItem.gameObject.transform;
		itemTrans.localScale = new Vector3 (1, 1, 1);
		LeanTween.move(itemTrans, position, 0.2f).setDelay (delay + delayMove).setOnComplete(() => {
			this.isAnimating = false;
			mainGame.GetComponent<PlayGameSreen>().arrowAnimationCompleted();
		});
	}

	/// <summary>
	/// A 0.01s move that leaves isAnimating unchanged and sends no completion callback.
	/// </summary>
	void setPositionObjNoTween(Vector3 position, float delay = 0) {
		RectTransform itemTrans = (RectTransform) this.objectItem.gameObject.transform;
		itemTrans.localScale = new Vector3 (1, 1, 1);
		LeanTween.move(itemTrans, position, 0.01f).setDelay (delay + delayMove);
	}
}
