// Stand-in for DOTween: DOMove on a Transform's position, driven by the host's frames (linear).
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		InOutBack,
		OutBack,
		OutCubic
	}

	public class Tween
	{
		internal SceneManager.Motion motion;

		public float timeScale {
			get { return motion.timeScale; }
			set { motion.timeScale = value; }
		}
	}

	public class Tweener : Tween
	{
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove (this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener { motion = SceneManager.addMotion (target, () => target.position, v => target.position = v, endValue, duration) };
		}

		/// <summary>
		/// The ease is ignored here and motion stays linear; DOTween itself applies the curve.
		/// </summary>
		public static T SetEase<T> (this T t, Ease ease) where T : Tween
		{
			return t;
		}

		public static T SetDelay<T> (this T t, float delay) where T : Tween
		{
			t.motion.delay = delay;
			return t;
		}

		public static void Kill (this Tween t)
		{
			if (t != null) {
				t.motion.killed = true;
			}
		}
	}
}
