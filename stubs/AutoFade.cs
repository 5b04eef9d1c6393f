// Stand-in for the AutoFade script: loads the scene once the fade-out time has passed.
using UnityEngine;

public class AutoFade : MonoBehaviour
{
	string levelName;

	public static void LoadLevel (string aLevelName, float aFadeOutTime, float aFadeInTime, Color aColor)
	{
		GameObject fade = new GameObject ("AutoFade");
		DontDestroyOnLoad (fade);
		fade.AddComponent<AutoFade> ().levelName = aLevelName;
		fade.GetComponent<AutoFade> ().Invoke ("load", aFadeOutTime);
	}

	void load ()
	{
		Application.LoadLevel (levelName);
		Destroy (gameObject);
	}
}
