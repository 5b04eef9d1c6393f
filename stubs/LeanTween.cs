// Stand-in for LeanTween: move (anchored position), scale and rotateZ, driven by the host's frames
// (linear), then the completion.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum LeanTweenType
{
	linear,
	easeOutBack
}

public class LTDescr
{
	internal SceneManager.Motion motion;

	public LTDescr setDelay (float delay)
	{
		motion.delay = delay;
		return this;
	}

	/// <summary>
	/// The ease is ignored here, so every motion stays linear, unlike LeanTween, which applies the
	/// chosen curve.
	/// </summary>
	public LTDescr setEase (LeanTweenType easeType)
	{
		return this;
	}

	public LTDescr setOnComplete (Action onComplete)
	{
		motion.onComplete = onComplete;
		return this;
	}
}

public class LeanTween
{
	public static LTDescr move (RectTransform rectTrans, Vector3 to, float time)
	{
		return new LTDescr { motion = SceneManager.addMotion (rectTrans, () => rectTrans.localPosition, v => rectTrans.localPosition = v, to, time) };
	}

	public static LTDescr scale (RectTransform rectTrans, Vector3 to, float time)
	{
		return new LTDescr { motion = SceneManager.addMotion (rectTrans, () => rectTrans.localScale, v => rectTrans.localScale = v, to, time) };
	}

	public static LTDescr scale (GameObject gameObject, Vector3 to, float time)
	{
		return scale ((RectTransform)gameObject.transform, to, time);
	}

	public static LTDescr rotateZ (GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return new LTDescr { motion = SceneManager.addMotion (t, () => t.rotation.eulerAngles, v => t.rotation = Quaternion.Euler (v.x, v.y, v.z), new Vector3 (0, 0, to), time) };
	}
}
