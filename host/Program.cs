/*
 * Does the Unity player's part: builds scene Main, runs frames and hands the player's typed input
 * to the scripts. Commands, one a line: click NAME (or a path a/b), drag DX DY, wait SECONDS, show.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Simulated seconds per frame; every command advances the scene by whole frames of this
	/// length, 30 to a second.
	/// </summary>
	public const float frameTime = 1f / 30;

	/// <summary>
	/// Reads commands until end of input, writing whatever each returns, then shuts the scene down.
	/// </summary>
	public static void Main (string[] args)
	{
		start ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			Console.Write (run (line));
		}
		SceneManager.quit ();
	}

	public static void start ()
	{
		Scenes.register ();
		SceneManager.load ("Main");
		SceneManager.frame (frameTime);
	}

	// Runs one command, at least one frame, and returns what show prints.
	public static string run (string line)
	{
		// Runs of spaces count as one separator. A blank line yields the command "", which, like
		// any unknown word, only runs a frame. The click, drag and wait commands need their
		// arguments, or the indexing throws.
		string[] words = line.Trim ().Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words [0] : "";
		if (command == "click") {
			GameObject target = find (words [1]);
			Button button = target == null ? null : target.GetComponent<Button> ();
			// A name that matches nothing, an object without a Button, or a disabled button is
			// ignored without a message.
			if (button != null && button.enabled) {
				button.onClick.Invoke ();
			}
		} else if (command == "drag") {
			drag (float.Parse (words [1], CultureInfo.InvariantCulture), float.Parse (words [2], CultureInfo.InvariantCulture));
		} else if (command == "wait") {
			// Frames run while more than half a frame remains, so the time rounds to whole frames.
			// For example, wait 0.1 runs 3 frames here (at 0.1, 0.067 and 0.033) plus the usual
			// closing frame, while wait 0.01 runs none here.
			for (float t = float.Parse (words [1], CultureInfo.InvariantCulture); t > frameTime / 2; t -= frameTime) {
				SceneManager.frame (frameTime);
			}
		} else if (command == "show") {
			StringBuilder screen = new StringBuilder ();
			// Only roots are walked here; show recurses into children, so each object prints once
			// under its parent.
			foreach (GameObject go in SceneManager.objects) {
				if (go.transform.parent == null) {
					show (go, "", screen);
				}
			}
			// The listing is taken before this frame, and the early return keeps the command to a
			// single frame.
			SceneManager.frame (frameTime);
			return screen.ToString ();
		}
		SceneManager.frame (frameTime);
		return "";
	}

	static void drag (float dx, float dy)
	{
		Vector3 centre = new Vector3 (Screen.width / 2, Screen.height / 2, 0);
		Input.mousePosition = centre;
		// The press is held at the centre for one frame, then the pointer moves in five equal
		// steps: drag 100 0 passes x offsets 20, 40, 60, 80 and 100.
		Input.buttonDown = true;
		SceneManager.frame (frameTime);
		for (int i = 1; i <= 5; i++) {
			Input.mousePosition = centre + new Vector3 (dx * i / 5, dy * i / 5, 0);
			SceneManager.frame (frameTime);
		}
		// The release is only flagged here; the frame that run adds after the command is the one
		// that sees it.
		Input.buttonUp = true;
	}

	// The active object of that name, or the one whose ancestors hold the path's earlier names.
	public static GameObject find (string path)
	{
		string[] names = path.Split ('/');
		foreach (GameObject go in SceneManager.objects) {
			// Skips objects whose name differs from the last path part, objects outside the loaded
			// scene and objects inactive in the hierarchy.
			if (go.name != names [names.Length - 1] || !SceneManager.inScene (go) || !go.activeInHierarchy) {
				continue;
			}
			int n = names.Length - 2;
			// Matches the earlier names from right to left against ancestors going upward, and
			// ancestors that match no name are skipped, so a/c finds c under a/b. When n drops
			// below 0, every name was found. The first match in object order wins.
			for (Transform t = go.transform.parent; t != null && n >= 0; t = t.parent) {
				if (t.gameObject.name == names [n]) {
					n--;
				}
			}
			if (n < 0) {
				return go;
			}
		}
		return null;
	}

	static void show (GameObject go, string indent, StringBuilder screen)
	{
		// Because activeSelf is tested, an inactive object hides its whole subtree from the
		// listing.
		if (!go.activeSelf || !SceneManager.inScene (go)) {
			return;
		}
		Vector3 p = go.transform.position;
		// Math.Round uses banker's rounding, so 2.5 shows as 2 and 3.5 as 4.
		screen.Append (indent + go.name + " (" + Math.Round (p.x) + ", " + Math.Round (p.y) + ")");
		// Scale is printed from x alone, rounded to two places, and only when it is not exactly 1.
		if (go.transform.localScale.x != 1) {
			screen.Append (" scale " + Math.Round (go.transform.localScale.x, 2));
		}
		if (go.transform.rotation.eulerAngles.z != 0) {
			screen.Append (" rotation " + go.transform.rotation.eulerAngles.z);
		}
		foreach (Component c in go.GetComponents<Component> ()) {
			if (c is Text) {
				screen.Append (" text \"" + ((Text)c).text + "\"");
			} else if (c is Image && ((Image)c).sprite != null) {
				screen.Append (" sprite " + ((Image)c).sprite.name);
			} else if (c is RawImage && ((RawImage)c).texture != null) {
				screen.Append (" texture " + ((RawImage)c).texture.name);
			} else if (c is Button) {
				screen.Append (((Button)c).enabled ? " button" : " button disabled");
			} else if (c is Animator) {
				Animator a = (Animator)c;
				screen.Append (" animator " + a.state + "@" + a.normalizedTime + (a.enabled ? " playing" : " stopped"));
			} else if (c is AudioSource) {
				screen.Append (((AudioSource)c).isPlaying ? " music playing" : " music stopped");
			} else if (c is WebViewObject) {
				WebViewObject w = (WebViewObject)c;
				screen.Append (" webview " + w.url + (w.visibility ? " visible" : " hidden") + " margins " + w.margins);
			}
		}
		screen.AppendLine ();
		// Children print below their parent, two spaces further in.
		foreach (Transform child in go.transform) {
			show (child.gameObject, indent + "  ", screen);
		}
	}
}
