// Stand-in for the Unity player's loop, for the host: the scene's objects, frames (Start, Update,
// Invoke, coroutines, tweens, destroys), scene loads and quit.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
		}

		internal class Motion
		{
			public Transform target;
			public float delay;
			public float duration;
			public float elapsed = -1;
			public float timeScale = 1;
			public bool killed;
			public Func<Vector3> get;
			public Action<Vector3> set;
			public Vector3 from;
			public Vector3 to;
			public Action onComplete;
		}

		public static List<GameObject> objects = new List<GameObject> ();
		// The scenes in build order, and the host's builder for each.
		public static List<string> scenes = new List<string> ();
		public static Action<string> build;
		internal static string pendingScene;
		internal static List<Invocation> invokes = new List<Invocation> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		internal static List<Motion> motions = new List<Motion> ();
		static List<GameObject> destroyed = new List<GameObject> ();

		static bool live (MonoBehaviour mb)
		{
			return mb.gameObject.inScene && mb.gameObject.activeInHierarchy && mb.enabled;
		}

		static List<MonoBehaviour> behaviours ()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour> ();
			foreach (GameObject go in objects.ToArray ()) {
				list.AddRange (go.GetComponents<MonoBehaviour> ());
			}
			list.Sort ((a, b) => a.order.CompareTo (b.order));
			return list;
		}

		public static void frame (float deltaTime)
		{
			Time.time += deltaTime;
			List<MonoBehaviour> list = behaviours ();
			foreach (MonoBehaviour mb in list) {
				if (!mb.started && mb.awoken && live (mb)) {
					mb.started = true;
					mb.call ("Start");
				}
			}
			foreach (MonoBehaviour mb in list) {
				if (mb.started && live (mb)) {
					mb.call ("Update");
				}
			}
			foreach (Invocation i in invokes.ToArray ()) {
				if (i.due <= Time.time + 0.0001f && invokes.Contains (i) && !i.owner.gameObject.destroyed) {
					if (i.repeat < 0) {
						invokes.Remove (i);
					} else {
						i.due += i.repeat;
					}
					i.owner.call (i.method);
				}
			}
			foreach (Coroutine co in coroutines.ToArray ()) {
				step (co);
			}
			foreach (Motion m in motions.ToArray ()) {
				move (m, deltaTime);
			}
			foreach (GameObject go in destroyed.ToArray ()) {
				remove (go);
			}
			destroyed.Clear ();
			if (pendingScene != null) {
				string name = pendingScene;
				pendingScene = null;
				load (name);
			}
			Input.buttonDown = false;
			Input.buttonUp = false;
		}

		// Steps a coroutine a frame at a time; a WWW it yields is waited for until done.
		static void step (Coroutine co)
		{
			// Any other yielded value, null or not, waits just one frame, where Unity also waits
			// out nested coroutines and timed waits.
			WWW www = co.routine.Current as WWW;
			if (www != null && !www.isDone) {
				return;
			}
			if (co.owner.gameObject.destroyed || !co.routine.MoveNext ()) {
				coroutines.Remove (co);
			}
		}

		// Starts after the delay, brings the value to its end over the duration, then completes; a time
		// scale of 0 holds it where it is and writes nothing.
		static void move (Motion m, float deltaTime)
		{
			if (m.killed || m.target.gameObject.destroyed) {
				motions.Remove (m);
				return;
			}
			if (m.elapsed < 0) {
				m.elapsed = 0;
				return;
			}
			float before = m.elapsed;
			m.elapsed += deltaTime * m.timeScale;
			if (m.elapsed < m.delay || m.timeScale == 0) {
				return;
			}
			if (before < m.delay || before == 0) {
				m.from = m.get ();
			}
			float t = m.duration <= 0 ? 1 : Math.Min (1, (m.elapsed - m.delay) / m.duration);
			m.set (m.from + (m.to - m.from) * t);
			if (t >= 1) {
				motions.Remove (m);
				if (m.onComplete != null) {
					m.onComplete ();
				}
			}
		}

		internal static Motion addMotion (Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration)
		{
			Motion m = new Motion { target = target, get = get, set = set, to = to, duration = duration };
			motions.Add (m);
			return m;
		}

		internal static void destroy (Object obj)
		{
			Component c = obj as Component;
			if (c != null) {
				// A component goes at once, where Unity removes it at the end of the frame.
				c.gameObject.components.Remove (c);
				return;
			}
			GameObject go = (GameObject)obj;
			go.destroyed = true;
			destroyed.Add (go);
		}

		static void remove (GameObject go)
		{
			go.destroyed = true;
			if (go.transform.parent != null) {
				go.transform.parent.children.Remove (go.transform);
				go.transform.parentT = null;
			}
			foreach (Transform child in go.transform.children.ToArray ()) {
				remove (child.gameObject);
			}
			objects.Remove (go);
			invokes.RemoveAll (i => i.owner.gameObject == go);
		}

		// Destroys the scene's objects except those kept across scenes, builds the named scene and
		// sends OnLevelWasLoaded.
		public static void load (string name)
		{
			int index = scenes.IndexOf (name);
			if (index < 0) {
				Debug.LogError ("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in objects.ToArray ()) {
				if (go.transform.parent == null && !go.kept) {
					remove (go);
				}
			}
			build (name);
			foreach (MonoBehaviour mb in behaviours ()) {
				if (live (mb)) {
					mb.call ("OnLevelWasLoaded", index);
				}
			}
		}

		public static void quit ()
		{
			foreach (MonoBehaviour mb in behaviours ()) {
				if (live (mb)) {
					mb.call ("OnApplicationQuit");
				}
			}
			objects.Clear ();
			invokes.Clear ();
			coroutines.Clear ();
			motions.Clear ();
			pendingScene = null;
		}

		public static bool inScene (GameObject go)
		{
			return go.inScene;
		}

		// Takes a prefab's hierarchy out of the scene, kept for Instantiate.
		public static GameObject prefab (GameObject go)
		{
			go.prefab = true;
			return go;
		}
	}
}
