// Stand-in for the ad plug-in's banner object: keeps itself across scenes and logs what the ad
// plug-in would do.
using UnityEngine;

public class BannerAdmob : MonoBehaviour
{
	static BannerAdmob instance;
	public int bannerType;

	void Awake ()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	public void loadUnitID ()
	{
		Debug.Log ("BannerAdmob: load ad unit ids");
	}

	public void RequestBanner ()
	{
		Debug.Log ("BannerAdmob: request banner");
	}

	public void RequestInterstitial ()
	{
		Debug.Log ("BannerAdmob: request interstitial");
	}

	public void showInterstitial ()
	{
		Debug.Log ("BannerAdmob: show interstitial");
	}

	public void stopInterstitial ()
	{
		Debug.Log ("BannerAdmob: stop interstitial");
	}

	public void stopBanner ()
	{
		Debug.Log ("BannerAdmob: stop banner");
	}

	void OnApplicationQuit ()
	{
		instance = null;
	}
}
