/*
 * Controls one tutorial page's Animator: stopVideo rewinds the Help state to its first frame and
 * disables the animator a moment later, leaving that frame on screen; startVideo resumes playback.
 */
using UnityEngine;

public class HelpContent : MonoBehaviour {
	private Animator animator;
	private Animation anim;

	void Start () {
	}

	void Awake() {
		animator = GetComponent<Animator>();
	}
	public void startVideo() {
		CancelInvoke("stopAnimator");
		animator.enabled = true;
	}
	
	public void stopVideo() {
		animator.enabled = true;
		animator.Play("Help", -1, 0f);
		Invoke("stopAnimator", 0.01f);
	}

	void stopAnimator() {
		animator.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
