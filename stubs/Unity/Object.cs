// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform, as the game's scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object> ();
			GameObject clone = cloneObject (source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					copyFields (pair.Key, pair.Value, map);
				}
			}
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			clone.awaken ();
			return original is GameObject ? clone : (Object)map [original];
		}

		static GameObject cloneObject (GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject (source.name);
			clone.active = source.active;
			clone.layer = source.layer;
			map [source] = clone;
			map [source.transform] = clone.transform;
			clone.transform.parentT = parent;
			if (parent != null) {
				parent.children.Add (clone.transform);
			}
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localScale = source.transform.localScale;
			clone.transform.rotation = source.transform.rotation;
			foreach (Component c in source.components) {
				if (!(c is Transform)) {
					Component copy = (Component)Activator.CreateInstance (c.GetType ());
					clone.attach (copy);
					map [c] = copy;
				}
			}
			foreach (Transform child in source.transform.children) {
				cloneObject (child.gameObject, clone.transform, map);
			}
			return clone;
		}

		// Public fields pointing inside the original point at the clone's counterparts; other public
		// fields are copied, except events, whose runtime listeners stay behind.
		static void copyFields (object from, object to, Dictionary<object, object> map)
		{
			// Only public fields are copied; Unity's Instantiate also copies private fields marked
			// SerializeField.
			foreach (FieldInfo field in from.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
				if (typeof(UnityEvent).IsAssignableFrom (field.FieldType) || field.Name == "gameObject") {
					continue;
				}
				object value = field.GetValue (from);
				object mapped;
				if (value != null && map.TryGetValue (value, out mapped)) {
					value = mapped;
				}
				field.SetValue (to, value);
			}
		}

		public static void Destroy (Object obj)
		{
			SceneManager.destroy (obj);
		}

		public static void DontDestroyOnLoad (Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.kept = true;
		}

		public override string ToString ()
		{
			return name + " (" + GetType ().Name + ")";
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		internal bool active = true;
		internal bool kept;
		internal bool prefab;
		public int layer;

		public GameObject (string name)
		{
			this.name = name;
			// Every object gets a RectTransform, where Unity gives a plain Transform to objects
			// that are not UI.
			attach (new RectTransform ());
			SceneManager.objects.Add (this);
		}

		public Transform transform {
			get { return (Transform)components [0]; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// Out of the scene: destroyed, or a prefab kept for Instantiate.
		internal bool inScene {
			get { return !destroyed && !prefab && (transform.parent == null || transform.parent.gameObject.inScene); }
		}

		internal void attach (Component c)
		{
			c.gameObject = this;
			components.Add (c);
		}

		public void SetActive (bool value)
		{
			active = value;
			// Only Awake is sent; OnEnable and OnDisable never are, unlike Unity.
			if (value) {
				awaken ();
			}
		}

		internal void awaken ()
		{
			if (!inScene || !activeInHierarchy) {
				return;
			}
			foreach (Component c in components.ToArray ()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.awoken) {
					mb.awoken = true;
					mb.call ("Awake");
				}
			}
			foreach (Transform child in transform.children.ToArray ()) {
				child.gameObject.awaken ();
			}
		}

		public T AddComponent<T> () where T : Component, new()
		{
			if (typeof(Transform).IsAssignableFrom (typeof(T))) {
				return (T)(Component)transform;
			}
			T c = new T ();
			attach (c);
			awaken ();
			return c;
		}

		public T GetComponent<T> () where T : class
		{
			foreach (Component c in components) {
				if (c is T) {
					return c as T;
				}
			}
			return null;
		}

		public T[] GetComponents<T> () where T : class
		{
			List<T> found = new List<T> ();
			foreach (Component c in components) {
				if (c is T) {
					found.Add (c as T);
				}
			}
			return found.ToArray ();
		}

		public static GameObject Find (string name)
		{
			foreach (GameObject go in SceneManager.objects) {
				// The whole name must match; Unity's GameObject.Find also accepts a hierarchy path
				// with slashes.
				if (go.name == name && go.inScene && go.activeInHierarchy) {
					return go;
				}
			}
			return null;
		}

		public void SendMessage (string methodName, object value)
		{
			foreach (Component c in components.ToArray ()) {
				MethodInfo method = c.GetType ().GetMethod (methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				// Components without the method are passed over in silence, where Unity by default
				// logs an error when no receiver is found.
				if (c is MonoBehaviour && method != null) {
					method.Invoke (c, new object[] { value });
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T> () where T : class
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
	}

	public class MonoBehaviour : Behaviour
	{
		static int created;
		internal int order = created++;
		internal bool awoken;
		internal bool started;

		internal void call (string method, params object[] args)
		{
			MethodInfo info = GetType ().GetMethod (method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (info != null && info.GetParameters ().Length == args.Length) {
				info.Invoke (this, args);
			}
		}

		public void Invoke (string methodName, float time)
		{
			SceneManager.invokes.Add (new SceneManager.Invocation { owner = this, method = methodName, due = Time.time + time, repeat = -1 });
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			SceneManager.invokes.Add (new SceneManager.Invocation { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke ()
		{
			SceneManager.invokes.RemoveAll (i => i.owner == this);
		}

		public void CancelInvoke (string methodName)
		{
			SceneManager.invokes.RemoveAll (i => i.owner == this && i.method == methodName);
		}

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			// The routine first moves in the next frame's loop, where Unity runs it to its first
			// yield before StartCoroutine returns.
			Coroutine co = new Coroutine { owner = this, routine = routine };
			SceneManager.coroutines.Add (co);
			return co;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		public Transform parent {
			get { return parentT; }
			set { SetParent (value); }
		}

		// World position and scale: the parents' scales apply to the local position.
		public Vector3 position {
			// Rotation plays no part: a parent's turn neither moves nor turns its children, unlike
			// Unity.
			get { return parentT == null ? localPosition : parentT.position + Vector3.Scale (parentT.lossyScale, localPosition); }
			set {
				localPosition = value;
				if (parentT != null) {
					Vector3 local = value - parentT.position, scale = parentT.lossyScale;
					localPosition = new Vector3 (local.x / scale.x, local.y / scale.y, local.z / scale.z);
				}
			}
		}

		public Vector3 lossyScale {
			get { return parentT == null ? localScale : Vector3.Scale (parentT.lossyScale, localScale); }
		}

		// Keeps the world position, as Unity's SetParent does by default.
		public void SetParent (Transform p)
		{
			Vector3 world = position;
			if (parentT != null) {
				parentT.children.Remove (this);
			}
			parentT = p;
			if (p != null) {
				p.children.Add (this);
			}
			position = world;
		}

		public Transform GetChild (int index)
		{
			return children [index];
		}

		public Transform FindChild (string name)
		{
			return children.Find (c => c.gameObject.name == name);
		}

		public void SetAsLastSibling ()
		{
			if (parentT != null) {
				parentT.children.Remove (this);
				parentT.children.Add (this);
			}
		}

		public void Rotate (Vector3 eulerAngles)
		{
			rotation = Quaternion.Euler (rotation.eulerAngles.x + eulerAngles.x, rotation.eulerAngles.y + eulerAngles.y, rotation.eulerAngles.z + eulerAngles.z);
		}

		public void Translate (float x, float y, float z)
		{
			position = position + new Vector3 (x, y, z);
		}

		public IEnumerator GetEnumerator ()
		{
			return children.ToArray ().GetEnumerator ();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition {
			// Plain local position here; in Unity the anchored position depends on the anchors and
			// pivot.
			get { return localPosition; }
			set { localPosition = new Vector3 (value.x, value.y, localPosition.z); }
		}
	}
}
