/*
 * Builds each scene that the scripts load, as the Unity player would from the scene files: every
 * object that a script's public fields hold, named after the field, with the components the scripts
 * look up. Helpers (popups, page control, containers) come before the screen script that calls
 * them, since Start runs in creation order. Sprites and clips are blank named placeholders.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	public static void register ()
	{
		// These names are the scenes SceneManager may load; build is handed to it to create a
		// named scene's objects.
		SceneManager.scenes = new List<string> { "Main", "SelectPackage", "SelectLevel", "PlayGame", "HowToPlay", "MoreGame" };
		SceneManager.build = build;
	}

	static void build (string name)
	{
		// A name not handled below creates nothing here.
		if (name == "Main") {
			buildMain ();
		} else if (name == "SelectPackage") {
			Transform canvas = canvasScaler ();
			// The container is made first so the screen's container field can hold it; its item
			// field is a prefab carrying ItemPackage.
			PackageContainerPage page = script<PackageContainerPage> (obj ("container", canvas), p => p.item = prefab<ItemPackage> ("itemPackage"));
			script<SelectPackageScreen> (obj ("SelectPackageScreen", canvas), s => s.container = page.gameObject);
		} else if (name == "SelectLevel") {
			Transform canvas = canvasScaler ();
			// The page dots and the container are built before SelectLevelScreen, which receives
			// both through init.
			LevelPageControl dots = script<LevelPageControl> (obj ("pageControl", canvas), p => p.btnDot = SceneManager.prefab (image ("btnDot", null)));
			LevelContainerPage page = script<LevelContainerPage> (obj ("container", canvas), p => p.item = prefab<ItemLevel> ("itemLevel"));
			script<SelectLevelScreen> (obj ("SelectLevelScreen", canvas), s => {
				s.pageControl = dots;
				s.container = page.gameObject;
			});
		} else if (name == "PlayGame") {
			buildPlayGame ();
		} else if (name == "HowToPlay") {
			GameObject container = obj ("container", null);
			// The container starts at half the screen width, the 320 of a 640-wide layout. Page i
			// sits (i - 1) screen widths to its right, so with width 640, page 3 is at local x
			// 1280.
			container.transform.position = new Vector3 (320 * Screen.width / 640f, 0, 0);
			script<HowToPlayScreen> (obj ("HowToPlayScreen", null), s => {
				for (int i = 1; i <= 6; i++) {
					GameObject content = obj ("content" + i, container.transform);
					content.transform.localPosition = new Vector3 ((i - 1) * Screen.width, 0, 0);
					content.AddComponent<Animator> ();
					// Each page is assigned by name, through reflection, to the screen's fields
					// content1 to content6.
					typeof(HowToPlayScreen).GetField ("content" + i).SetValue (s, script<HelpContent> (content, null).gameObject);
				}
				// This is set in init so that the later fill finds the field filled and makes no
				// placeholder for it.
				s.container = container;
			});
		} else if (name == "MoreGame") {
			script<MoreGame> (obj ("MoreGame", null), null);
		}
	}

	static void buildMain ()
	{
		script<FacebookBox> (obj ("FacebookBox", null), null);
		GameObject music = obj ("GameMusic", null);
		music.AddComponent<AudioSource> ().clip = new AudioClip { name = "music" };
		script<GameMusic> (music, null);
		script<ServerConnection> (obj ("ServerConnection", null), null);
		script<BannerAdmob> (obj ("BannerAdmob", null), null);
		script<MessengerHelper> (obj ("MessengerHelper", null), null);
		script<MainScreen> (obj ("MainScreen", null), s => {
			s.logo = obj ("logo", s.transform).transform;
			s.logo.position = new Vector3 (Screen.width / 2, Screen.height / 2, 0);
			s.footer = obj ("footer", s.transform).transform;
			s.footer.position = new Vector3 (Screen.width / 2, -200, 0);
			s.menuHolder = obj ("menuHolder", s.transform);
			// Filling from menuHolder first makes the menu buttons its children, and the fill
			// inside script then sees them set and skips them. Names beginning with btn, in any
			// case, also get a Button.
			fill (s, s.menuHolder.transform);
			float y = Screen.height / 2;
			foreach (GameObject button in new GameObject[] { s.BtnSelectLevel, s.BtnHowToPlay, s.BtnLogin, s.BtnMoreGames }) {
				// y drops before each use, so the buttons sit 150, 300, 450 and 600 below the
				// screen's middle; with height 960 that is 330, 180, 30 and -120.
				button.transform.position = new Vector3 (Screen.width / 2, y -= 150, 0);
			}
			// BtnLogin gets an extra Image child.
			image ("Image", s.BtnLogin.transform);
		});
	}

	static void buildPlayGame ()
	{
		GameObject playGame = obj ("PlayGame", null);
		// Using dynamic lets one lambda set mainGame on every popup type. Each popup gets the
		// PlayGame object before PlayGameSreen itself is added to it.
		Action<dynamic> mainGame = p => p.mainGame = playGame;
		GameObject[] popups = {
			script<PopupQuitGame> (obj ("popupQuitGame", null), mainGame).gameObject,
			script<PopupResetGame> (obj ("popupResetGame", null), mainGame).gameObject,
			script<PopupEndGame> (obj ("popupEndGame", null), mainGame).gameObject,
			script<PopupRemindLogin> (obj ("popupRemindLogin", null), mainGame).gameObject,
			script<PopupAlertInfoHint> (obj ("popupAlertInfoHint", null), mainGame).gameObject,
			script<PopupAlertNotHint> (obj ("popupAlertNotHint", null), mainGame).gameObject,
			script<PopupAlertMessage> (obj ("popupAlertMessage", null), mainGame).gameObject
		};
		script<PlayGameSreen> (playGame, s => {
			// Public fields starting with Arrows, Destination or Combo, plus Border, become button
			// prefabs with a sprite of the same name. Arrows pieces also get a bg child holding an
			// arrow image.
			foreach (FieldInfo field in typeof(PlayGameSreen).GetFields ()) {
				string name = field.Name;
				if (name.StartsWith ("Arrows") || name.StartsWith ("Destination") || name.StartsWith ("Combo") || name == "Border") {
					GameObject piece = SceneManager.prefab (image (name, null));
					piece.GetComponent<Image> ().sprite = new Sprite { name = name };
					if (name.StartsWith ("Arrows")) {
						image ("arrow", obj ("bg", piece.transform).transform);
					}
					piece.AddComponent<Button> ();
					field.SetValue (s, piece);
				}
			}
			foreach (GameObject popup in popups) {
				// Each popup object's name doubles as the PlayGameSreen field it fills, for
				// example popupQuitGame.
				typeof(PlayGameSreen).GetField (popup.name).SetValue (s, popup);
			}
			s.gameContent = obj ("gameContent", s.transform);
			s.gameContent.transform.position = new Vector3 (158, 1500, 0);
			s.avatar = obj ("avatar", s.transform);
			s.avatar.AddComponent<RawImage> ();
		});
	}

	// A canvas laid out 640 wide, scaled to the screen's width as Unity's canvas scaler does.
	static Transform canvasScaler ()
	{
		Transform canvas = obj ("Canvas", null).transform;
		// A width of 1280 gives scale 2 on x and y, while z stays 1.
		canvas.localScale = new Vector3 (Screen.width / 640f, Screen.width / 640f, 1);
		return canvas;
	}

	public static GameObject obj (string name, Transform parent)
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (parent);
		// The local position is reset after parenting, so every new object sits at its parent's
		// origin.
		go.transform.localPosition = new Vector3 (0, 0, 0);
		return go;
	}

	static GameObject image (string name, Transform parent)
	{
		GameObject go = obj (name, parent);
		go.AddComponent<Image> ();
		return go;
	}

	static GameObject prefab<T> (string name) where T : MonoBehaviour, new()
	{
		return script<T> (SceneManager.prefab (obj (name, null)), null).gameObject;
	}

	// Adds the script with its fields set before Awake: first those that init sets, then the rest.
	static T script<T> (GameObject go, Action<T> init) where T : MonoBehaviour, new()
	{
		go.SetActive (false);
		T c = go.AddComponent<T> ();
		// init runs before fill because fill skips fields that are not null, so a value set by
		// init is never replaced by a placeholder.
		if (init != null) {
			init (c);
		}
		fill (c, go.transform);
		go.SetActive (true);
		return c;
	}

	// Fills each empty public field with a child named after it, or a blank placeholder asset.
	static void fill (MonoBehaviour c, Transform parent)
	{
		foreach (FieldInfo field in c.GetType ().GetFields ()) {
			Type type = field.FieldType;
			// Only fields declared in the game's own assembly count, so inherited Unity fields
			// stay untouched, and fields that are already set are kept.
			if (field.DeclaringType.Assembly != typeof(MainScreen).Assembly || field.GetValue (c) != null) {
				continue;
			}
			// A GameObject field becomes an Image child; field types not listed below stay null.
			if (type == typeof(GameObject)) {
				GameObject go = image (field.Name, parent);
				if (field.Name.StartsWith ("btn", StringComparison.OrdinalIgnoreCase)) {
					go.AddComponent<Button> ();
				}
				field.SetValue (c, go);
			} else if (type == typeof(Transform)) {
				field.SetValue (c, obj (field.Name, parent).transform);
			} else if (type == typeof(Text)) {
				field.SetValue (c, obj (field.Name, parent).AddComponent<Text> ());
			} else if (type == typeof(Sprite)) {
				field.SetValue (c, new Sprite { name = field.Name });
			} else if (type == typeof(AudioClip)) {
				field.SetValue (c, new AudioClip { name = field.Name });
			}
		}
	}
}
