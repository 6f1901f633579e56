using UnityEngine;
using System.Collections;

/// <summary>
/// Runs coroutines for plain classes and static helpers on one hidden object that survives scene
/// loads.
/// </summary>
public class StaticCoroutine : MonoBehaviour {
	private static StaticCoroutine host;

	public static void DoCoroutine(IEnumerator routine) {
		if (host == null) {
			GameObject go = new GameObject("StaticCoroutine");
			DontDestroyOnLoad(go);
			host = go.AddComponent<StaticCoroutine>();
		}
		host.StartCoroutine(routine);
	}
}
