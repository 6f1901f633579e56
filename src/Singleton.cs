using UnityEngine;

/// <summary>
/// Gives the one T of the game: the scene's own, or one made on a new object. Either survives scene
/// loads; once destroyed, the next call makes a fresh one.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				// T's Awake may ask for Instance again; the component is found by then.
				instance = FindObjectOfType<T>();
				if (instance == null)
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
}
