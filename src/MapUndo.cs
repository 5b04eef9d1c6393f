/*
 * Copies a map with DuplicateLists and pushes the row, col and direction of each arrow in it onto
 * that arrow's undo stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapUndo {
	public List<List<GameItem>> map;
	public MapUndo (List<List<GameItem>> m) {
		map = GlobalVar.SharedInstance.DuplicateLists(m);

		for (int i = 0; i < map.Count; i++) {
			for (int j = 0; j < map [i].Count; j++) {
				GameItem item = map [i] [j];
				if (item != null && item.type == "arrow") {
					item.addValBackup ();
				}
			}
		}

	}

}
