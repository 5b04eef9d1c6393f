/*
 * Keeps one background-music AudioSource alive across scenes and stores the on/off choice in
 * PlayerPrefs under status_music, where 0 means on and 1 means off. Start restores the saved
 * choice, and the turn and toggle methods change it and save it again. The one-shot effects play
 * only while the music is playing, so muting the music also silences them.
 */
using UnityEngine;
using DG.Tweening;

public class GameMusic : MonoBehaviour {

	public AudioClip collectedSound;
	public AudioClip moveSound;

	#region singleton
	private static GameMusic instance;

	private int isTurnOffMusic;

	private void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(this.gameObject);
		}

	}

	// Use this for initialization
	void Start () {
		StatusCacheMusic();
		if (!instance.GetComponent<AudioSource>().isPlaying && isTurnOffMusic == 0) {
			isTurnOffMusic = 0; 
			// Saving 0 here means the key exists after the first launch with music on.
			setStatusCacheMusic(isTurnOffMusic);
			GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Acts only when the state actually changes, so a repeated call neither stops anything nor
	/// rewrites the saved value.
	/// </summary>
	public void turnMusicOff() {
		if (instance != null && instance.GetComponent<AudioSource>().isPlaying) {
			isTurnOffMusic = 1;
			setStatusCacheMusic(isTurnOffMusic);
			this.gameObject.GetComponent<AudioSource>().Stop();
		}
	}
	public void turnMusicOn() {
		if (instance != null && !instance.GetComponent<AudioSource>().isPlaying) {
			isTurnOffMusic = 0;
			setStatusCacheMusic(isTurnOffMusic);
			this.gameObject.GetComponent<AudioSource>().Play();	
		}
	}

	public void toggleMusic() {
		if (getIsPlaying()) {
			turnMusicOff();
		} else {
			turnMusicOn();
		}
	}

	public bool getIsPlaying() {
		if (instance != null) {
			return instance.GetComponent<AudioSource>().isPlaying;
		}
		return false;
	}

	/// <summary>
	/// Clearing the instance lets a GameMusic in a later scene become the new singleton instead of
	/// destroying itself.
	/// </summary>
	public void quitMusic() {
		if (instance != null) {
			Destroy(this.gameObject);
			instance = null;
		}
	}

	public void playMoveSound() {
		if (instance.GetComponent<AudioSource>().isPlaying) {
			AudioSource.PlayClipAtPoint(moveSound, this.gameObject.transform.position);
		}
	}

	public void playCollectedSound() {
		if (instance.GetComponent<AudioSource>().isPlaying) {
			AudioSource.PlayClipAtPoint(collectedSound, this.gameObject.transform.position);
		}
	}

	private void StatusCacheMusic() {
		isTurnOffMusic = 0;
		if (PlayerPrefs.HasKey("status_music")) {
			isTurnOffMusic = PlayerPrefs.GetInt("status_music");
		}
	}

	private void setStatusCacheMusic(int status) {
		PlayerPrefs.SetInt("status_music", status);
	}

	void OnApplicationQuit(){
		instance = null;
	}
	#endregion
}
