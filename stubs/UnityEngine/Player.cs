// Stand-in for Unity's player services (UnityEngine): Application, Time, Input, Screen, Debug,
// PlayerPrefs kept in a file, settings, attributes and the small static helpers the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class ExecuteInEditMode : Attribute {}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;

		public RequireComponent(Type type) { this.type = type; }
	}

	public enum KeyCode { None, Escape, Space }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum SystemLanguage { Chinese, ChineseSimplified, English, French, German, Portuguese, Spanish }

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
	}

	public static class Application
	{
		/// <summary>The setting that points the saves and PlayerPrefs at a folder.</summary>
		public const string DATA_PATH_VARIABLE = "GAME_DATA_PATH";

		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static int targetFrameRate { get; set; }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		internal static readonly List<string> openedUrls = new List<string>();

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable(DATA_PATH_VARIABLE);
				if(string.IsNullOrEmpty(path))
					path = Path.Combine(Directory.GetCurrentDirectory(), "savedata");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The switch happens at the end of the frame.
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }

		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit");
			Engine.HasQuit = true;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;

		// Scaled time stands still while timeScale is 0; real time goes on.
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public static class Input
	{
		private static bool held;
		private static bool down;
		private static bool up;
		private static Vector3 mouse;
		private static readonly HashSet<string> keysDown = new HashSet<string>();
		private static Touch[] touches = new Touch[0];

		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key.ToString().ToLowerInvariant()); }
		public static bool GetKeyDown(string name) { return keysDown.Contains(name.ToLowerInvariant()); }

		/// <summary>Host input for the next frame: the first button (or first touch) at a screen point, pressed or not.</summary>
		public static void SimulateMouse(Vector3 position, bool pressed)
		{
			mouse = position;
			down = pressed && !held;
			up = !pressed && held;
			held = pressed;
			// A finger on a phone is a touch as well as the first button.
			touches = pressed || up ? new[] { new Touch { phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : TouchPhase.Stationary, position = position } } : new Touch[0];
		}

		/// <summary>Host input: the fingers on the screen for the next frame.</summary>
		public static void SimulateTouches(params Touch[] fingers) { touches = fingers; }

		/// <summary>Host input: a key pressed on the next frame.</summary>
		public static void SimulateKey(string name) { keysDown.Add(name.ToLowerInvariant()); }

		// Presses and releases last one frame.
		internal static void EndFrame()
		{
			down = up = false;
			keysDown.Clear();
			if(!held)
				touches = new Touch[0];
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	// Kept as lines of kind, key and value in a file in persistentDataPath.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, string> Values
		{
			get
			{
				if(values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = new Dictionary<string, string>();
					if(File.Exists(loadedFrom))
						foreach(string line in File.ReadAllLines(loadedFrom).Where(l => l.Contains('\t')))
							values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
				}
				return values;
			}
		}

		private static void Write() { File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value)); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return HasKey(key) ? Values[key] : ""; }

		public static int GetInt(string key)
		{
			int result;
			return HasKey(key) && int.TryParse(Values[key], out result) ? result : 0;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Write();
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Write();
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}

	public static class LayerMask
	{
		private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "DiggerUI" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
	}

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) {}
	}

	public static class WWW
	{
		// Spaces become '+', as Unity's form encoding does.
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}
}
