// Stand-in for the Unity player's engine loop (UnityEngine): the frame loop with Awake, OnEnable,
// Start, Update, LateUpdate, coroutines and Invoke; message methods found by name; Destroy at the
// end of the frame; Instantiate as a deep copy; scenes registered by name with a builder and loaded
// at the end of the frame. The host and the tests drive it through Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class Timer
		{
			internal readonly string method;
			internal float time;
			internal readonly float repeat;

			internal Timer(string method, float time, float repeat)
			{
				this.method = method;
				this.time = time;
				this.repeat = repeat;
			}
		}

		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static int loadingAsset;
		private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<string> sceneOrder = new List<string>();
		private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		private static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		private static string pendingScene;

		internal static int frameCount;
		internal static string loadedLevelName = "";
		internal static int loadedLevel;

		/// <summary>Exceptions thrown by game scripts; the engine logs them and goes on, as Unity does.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Set once Application.Quit has run.</summary>
		public static bool HasQuit { get; internal set; }

		/// <summary>The assembly of the game's scripts (Unity's Assembly-CSharp).</summary>
		internal const string SCRIPTS_ASSEMBLY = "Game";

		private static readonly List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();

		/// <summary>Clears every object, scene, clock and input, for a fresh start.</summary>
		public static void Reset()
		{
			// Whatever still holds an old object finds it destroyed.
			foreach(GameObject go in sceneObjects)
			{
				go.destroyed = true;
				foreach(Component c in go.components)
					c.destroyed = true;
			}
			sceneObjects.Clear();
			behaviours.Clear();
			pendingDestroy.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			touching.Clear();
			Errors.Clear();
			Application.openedUrls.Clear();
			Resources.Reset();
			ResetStatics();
		}

		// A fresh start has the static fields of the scripts and of the stand-ins as a newly started
		// player has them, so they are read once at the first start and put back at each one.
		private static void ResetStatics()
		{
			if(statics.Count == 0)
			{
				Assembly.Load(SCRIPTS_ASSEMBLY);
				string engine = typeof(Object).Assembly.GetName().Name;
				statics.AddRange(AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == engine))
					.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters && PlainInitializer(t))
					.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					.Where(f => !f.IsInitOnly && !f.IsLiteral)
					.Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))));
			}
			foreach(KeyValuePair<FieldInfo, object> field in statics)
				field.Key.SetValue(null, field.Value);
		}

		// Reading a static field runs the type's initializer, so a type whose initializer calls other
		// code (a singleton, say) is left alone, to run it when the game first uses the type.
		private static bool PlainInitializer(Type type)
		{
			ConstructorInfo init = type.TypeInitializer;
			byte[] il = init == null ? new byte[0] : init.GetMethodBody().GetILAsByteArray();
			for(int i = 0; i + 4 < il.Length; i++)
			{
				// call, callvirt and newobj; value types such as new Color(...) and the system's own
				// types such as new List<T>() are plain.
				if(il[i] != 0x28 && il[i] != 0x6F && il[i] != 0x73)
					continue;
				try
				{
					Type declaring = type.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1)).DeclaringType;
					if(!declaring.IsValueType && !declaring.Assembly.GetName().Name.StartsWith("System"))
						return false;
				}
				catch(ArgumentException) {}
			}
			return true;
		}

		/// <summary>Registers a scene by name; the builder makes its objects. The order is the build index.</summary>
		public static void RegisterScene(string name, Action builder)
		{
			if(!scenes.ContainsKey(name))
				sceneOrder.Add(name);
			scenes[name] = builder;
		}

		internal static void RequestLoad(string name) { pendingScene = name; }
		internal static void RequestLoad(int index) { pendingScene = sceneOrder[index]; }

		/// <summary>Loads a registered scene at once, as the player does at start-up.</summary>
		public static void LoadScene(string name) { Load(name, false); }

		// OnLevelWasLoaded goes out for a level loaded by the game, not for the first scene.
		private static void Load(string name, bool sendLoaded)
		{
			if(!scenes.ContainsKey(name))
				throw new ArgumentException("Scene '" + name + "' is not registered");
			pendingScene = null;
			foreach(GameObject go in sceneObjects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
				DestroyNow(go);
			loadedLevelName = name;
			loadedLevel = sceneOrder.IndexOf(name);
			Debug.Log("Scene: " + name);
			Guard(scenes[name]);
			if(sendLoaded)
				foreach(MonoBehaviour mb in behaviours.ToList())
					if(Live(mb))
						Send(mb, "OnLevelWasLoaded", loadedLevel);
			// A load asked for while this one wakes goes ahead at once, before anything starts.
			if(pendingScene != null)
				Load(pendingScene, true);
		}

		/// <summary>The player leaving the game (false) or coming back to it (true), as a phone's home key does.</summary>
		public static void SetFocus(bool focus)
		{
			SendToAll("OnApplicationPause", !focus);
			SendToAll("OnApplicationFocus", focus);
		}

		/// <summary>Runs one frame of dt seconds of real time.</summary>
		public static void Step(float dt)
		{
			frameCount++;
			Time.Advance(dt);
			CheckTriggers();
			foreach(MonoBehaviour mb in behaviours.ToList())
				if(Live(mb) && !mb.started)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			foreach(MonoBehaviour mb in behaviours.ToList())
				if(Live(mb) && mb.started)
					Send(mb, "Update");
			foreach(MonoBehaviour mb in behaviours.ToList())
			{
				if(mb.destroyed)
					continue;
				foreach(Timer timer in mb.invokes.ToList())
					if(Time.time >= timer.time && mb.invokes.Contains(timer))
					{
						if(timer.repeat < 0f)
							mb.invokes.Remove(timer);
						else
							timer.time += timer.repeat;
						Call(mb, timer.method, new object[0], false);
					}
				foreach(Coroutine co in mb.coroutines.ToList())
					if(!co.done && frameCount >= co.resumeFrame && Time.time >= co.waitUntil && (co.waitFor == null || co.waitFor.done))
						Advance(mb, co);
			}
			foreach(MonoBehaviour mb in behaviours.ToList())
				if(Live(mb) && mb.started)
					Send(mb, "LateUpdate");
			EndOfFrame();
		}

		private static void EndOfFrame()
		{
			Input.EndFrame();
			foreach(KeyValuePair<Object, float> entry in pendingDestroy.ToList())
				if(entry.Value <= Time.time)
				{
					pendingDestroy.Remove(entry);
					DestroyNow(entry.Key);
				}
			if(pendingScene != null)
				Load(pendingScene, true);
		}

		private static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.awake && mb.enabled && mb.gameObject.activeInHierarchy; }

		// Awake once, when the object is first active; then OnEnable. Start and the updates follow
		// the order of waking.
		internal static void Wake(MonoBehaviour mb)
		{
			if(!mb.awake)
			{
				mb.awake = true;
				behaviours.Add(mb);
				Send(mb, "Awake");
			}
			if(!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
				Send(mb, "OnEnable");
		}

		// The root's own flag has just changed; below it, only objects switched on themselves change.
		internal static void ActivationChanged(GameObject root, bool nowActive)
		{
			if(root.isAsset)
				return;
			foreach(GameObject go in root.Descendants(true).Where(g => g == root || g.ActiveBelow(root)).ToList())
				foreach(MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					if(nowActive)
					{
						if(go.activeInHierarchy)
							Wake(mb);
					}
					else if(mb.awake)
					{
						if(mb.enabled)
							Send(mb, "OnDisable");
						mb.StopAllCoroutines();
					}
				}
		}

		internal static void Advance(MonoBehaviour owner, Coroutine co)
		{
			co.waitFor = null;
			while(!co.done && co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch(Exception e)
				{
					Report(e);
					co.done = true;
					break;
				}
				if(!more)
				{
					co.stack.Pop();
					continue;
				}
				object current = top.Current;
				if(current is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				if(current is WaitForSeconds wait)
					co.waitUntil = Time.time + wait.seconds;
				else if(current is Coroutine other)
					co.waitFor = other;
				co.resumeFrame = frameCount + 1;
				return;
			}
			co.done = true;
			owner.coroutines.Remove(co);
		}

		internal static void Destroy(Object obj, float delay)
		{
			if(obj == null)
				return;
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj == null)
				return;
			if(obj is GameObject go)
			{
				if(go.activeInHierarchy)
					ActivationChanged(go, false);
				foreach(GameObject child in go.Descendants(true).ToList())
				{
					foreach(Component c in child.components)
					{
						if(c is MonoBehaviour mb && mb.awake)
							Send(mb, "OnDestroy");
						c.destroyed = true;
						if(c is MonoBehaviour dead)
							behaviours.Remove(dead);
					}
					child.destroyed = true;
					sceneObjects.Remove(child);
				}
				if(go.transform.parentT != null)
					go.transform.parentT.children.Remove(go.transform);
			}
			else if(obj is Component comp && !(obj is Transform))
			{
				if(comp is MonoBehaviour mb)
				{
					if(mb.awake && mb.enabled && mb.gameObject.activeInHierarchy)
						Send(mb, "OnDisable");
					if(mb.awake)
						Send(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				comp.go.components.Remove(comp);
				comp.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		// Deep copy of a hierarchy: serialized fields are copied and references inside the copy
		// point at the copy. The copy wakes once it is whole.
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if(original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if(source == null)
				return original.CloneObject();
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CloneHierarchy(source, parent, map);
			copy.name = source.name + "(Clone)";
			foreach(KeyValuePair<object, object> pair in map.ToList())
				if(pair.Key is Component from && !(from is Transform))
					CopyFields(from, pair.Value, map);
			if(position.HasValue)
				copy.transform.position = position.Value;
			if(rotation.HasValue)
				copy.transform.rotation = rotation.Value;
			if(copy.activeInHierarchy)
				ActivationChanged(copy, true);
			return (Object)map[original];
		}

		private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = false;
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform t = copy.transform;
			t.parentT = parent;
			if(parent != null)
				parent.children.Add(t);
			t.localPos = source.transform.localPos;
			t.localEuler = source.transform.localEuler;
			t.localScl = source.transform.localScl;
			foreach(Component c in source.components)
				if(!(c is Transform))
				{
					Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(clone);
					map[c] = clone;
				}
			foreach(Transform child in source.transform.children)
				CloneHierarchy(child.gameObject, t, map);
			copy.active = source.active;
			return copy;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for(Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if(!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						yield return f;
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach(FieldInfo f in SerializedFields(from.GetType()))
			{
				object value;
				if(TryCopy(f.GetValue(from), f.FieldType, map, out value))
					f.SetValue(to, value);
			}
		}

		private static bool TryCopy(object value, Type type, Dictionary<object, object> map, out object copy)
		{
			copy = value;
			if(value == null || value is string || type.IsPrimitive || type.IsEnum || type.IsValueType)
				return true;
			if(value is Object)
			{
				object mapped;
				if(map.TryGetValue(value, out mapped))
					copy = mapped;
				return true;
			}
			if(value is Array array)
			{
				Array result = Array.CreateInstance(type.GetElementType(), array.Length);
				for(int i = 0; i < array.Length; i++)
				{
					object item;
					TryCopy(array.GetValue(i), type.GetElementType(), map, out item);
					result.SetValue(item, i);
				}
				copy = result;
				return true;
			}
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach(object element in (IList)value)
				{
					object item;
					TryCopy(element, type.GetGenericArguments()[0], map, out item);
					list.Add(item);
				}
				copy = list;
				return true;
			}
			if(type.IsDefined(typeof(SerializableAttribute), false))
			{
				copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return true;
			}
			return false;
		}

		private static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if(methodCache.TryGetValue(key, out found))
				return found;
			// The most derived declaration wins, so a hidden base method is not called as well.
			for(Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name);
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a message method by name, private ones included; absent methods are skipped.</summary>
		internal static void Send(Component target, string method, params object[] args)
		{
			Call(target, method, args, false);
		}

		internal static object Call(Component target, string method, object[] args, bool required)
		{
			MethodInfo m = FindMethod(target.GetType(), method);
			if(m == null)
			{
				if(required)
					throw new MissingMethodException(target.GetType().Name, method);
				return null;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] callArgs = ps.Length == 0 ? new object[0] : ps.Length == args.Length ? args : null;
			if(callArgs == null)
				return null;
			try
			{
				return m.Invoke(target, callArgs);
			}
			catch(TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		/// <summary>Sends a message to every component of the object and its children.</summary>
		internal static void Broadcast(GameObject go, string method, params object[] args)
		{
			foreach(GameObject g in go.Descendants(false).ToList())
				foreach(Component c in g.components.ToList())
					if(!c.destroyed)
						Send(c, method, args);
		}

		internal static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch(Exception e)
			{
				Report(e);
			}
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		// A collider on an object with a Rigidbody entering or leaving a trigger collider.
		private static void CheckTriggers()
		{
			List<Collider> colliders = sceneObjects.Where(go => go.activeInHierarchy)
				.SelectMany(go => go.components).OfType<Collider>().Where(c => c.enabled).ToList();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach(Collider body in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
				foreach(Collider trigger in colliders.Where(c => c.isTrigger && c.gameObject != body.gameObject))
					if(body.bounds.Intersects(trigger.bounds))
						now.Add(new KeyValuePair<Collider, Collider>(body, trigger));
			foreach(KeyValuePair<Collider, Collider> pair in now.Where(p => !touching.Contains(p)).ToList())
			{
				SendToObject(pair.Value.gameObject, "OnTriggerEnter", pair.Key);
				SendToObject(pair.Key.gameObject, "OnTriggerEnter", pair.Value);
			}
			foreach(KeyValuePair<Collider, Collider> pair in touching.Where(p => !now.Contains(p)).ToList())
			{
				if(pair.Value && pair.Key)
				{
					SendToObject(pair.Value.gameObject, "OnTriggerExit", pair.Key);
					SendToObject(pair.Key.gameObject, "OnTriggerExit", pair.Value);
				}
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		internal static void SendToObject(GameObject go, string method, params object[] args)
		{
			foreach(MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				if(Live(mb))
					Send(mb, method, args);
		}

		internal static void SendToAll(string method, params object[] args)
		{
			foreach(MonoBehaviour mb in behaviours.ToList())
				if(Live(mb))
					Send(mb, method, args);
		}
	}
}
