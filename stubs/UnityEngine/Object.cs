// Stand-in for Unity's object model (UnityEngine): Object with fake null, GameObject, Component,
// Behaviour and MonoBehaviour with coroutines and Invoke. The engine loop is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model. A destroyed object keeps a flag that the == operator and the
	/// bool conversion treat as null. A GameObject adds itself to Engine.sceneObjects unless an
	/// asset is loading. Each MonoBehaviour holds the coroutine and Invoke timer lists that
	/// Engine.Step runs every frame.
	/// </summary>
	public class Object
	{
		private static int nextInstanceId;
		private int instanceId = ++nextInstanceId;
		private string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() { return instanceId; }

		// Copies get their own id (Instantiate clones by MemberwiseClone for plain assets).
		internal Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = ++nextInstanceId;
			return copy;
		}

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		// A destroyed object compares equal to null and is false, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			if(IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
		public override int GetHashCode() { return instanceId; }
		/// <summary>
		/// This gives only the name, unlike Unity, whose ToString adds the type in parentheses
		/// after it.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if(go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, position, rotation, null); }
		// Under an inactive parent the copy stays asleep until the parent is switched on.
		public static Object Instantiate(Object original, Transform parent) { return Engine.Instantiate(original, null, null, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null, null); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		// Only objects of the running scene that are active, as in Unity.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			if(typeof(GameObject).IsAssignableFrom(typeof(T)))
				return Engine.sceneObjects.Where(go => go.activeInHierarchy).Cast<T>().ToArray();
			return Engine.sceneObjects.Where(go => go.activeInHierarchy)
				.SelectMany(go => go.components).OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool keepOnLoad;
		internal readonly bool isAsset;
		private readonly Transform tform;

		/// <summary>
		/// Any string is taken as a tag here, unlike Unity, which throws when a tag is set that the
		/// project does not define.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {}

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.loadingAsset > 0;
			tform = new Transform();
			tform.go = this;
			components.Add(tform);
			if(!isAsset)
				Engine.sceneObjects.Add(this);
		}

		public Transform transform { get { return tform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return !destroyed && active && (tform.parent == null || tform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if(active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			if(was != activeInHierarchy)
				Engine.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach(RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if(GetComponent(req.type) == null)
					AddComponent(req.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if(c is MonoBehaviour mb && !isAsset && activeInHierarchy)
				Engine.Wake(mb);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Descendants(includeInactive).SelectMany(go => go.components).OfType<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return Descendants(includeInactive).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
		}

		// Switched on itself and all the way up to the given ancestor, that one excluded.
		internal bool ActiveBelow(GameObject ancestor)
		{
			for(Transform t = tform; t != null && t.gameObject != ancestor; t = t.parent)
				if(!t.gameObject.active)
					return false;
			return true;
		}

		// Depth first, this object first; inactive objects and their children are skipped unless asked.
		internal IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if(!includeInactive && !active)
				yield break;
			yield return this;
			foreach(Transform child in tform.children.ToList())
				foreach(GameObject go in child.gameObject.Descendants(includeInactive))
					yield return go;
		}

		public static GameObject Find(string name)
		{
			// This matches the whole name only, unlike Unity, which follows a name containing '/'
			// as a path through the hierarchy.
			return Engine.sceneObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return Engine.sceneObjects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		[SerializeField]
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if(isEnabled == value)
					return;
				isEnabled = value;
				if(this is MonoBehaviour mb && mb.awake && go.activeInHierarchy)
					Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		internal float waitUntil;
		internal int resumeFrame;
		internal Coroutine waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awake;
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.Timer> invokes = new List<Engine.Timer>();

		// Runs the routine at once up to its first yield, then once a frame on this object.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.stack.Push(routine);
			coroutines.Add(co);
			Engine.Advance(this, co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = (IEnumerator)Engine.Call(this, methodName, value == null ? new object[0] : new[] { value }, true);
			Coroutine co = new Coroutine { methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Engine.Advance(this, co);
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach(Coroutine co in coroutines.Where(c => c.methodName == methodName))
				co.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		public void StopAllCoroutines()
		{
			foreach(Coroutine co in coroutines)
				co.done = true;
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time) { invokes.Add(new Engine.Timer(methodName, Time.time + time, -1f)); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new Engine.Timer(methodName, Time.time + time, repeatRate));
		}
	}
}
