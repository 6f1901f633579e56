using UnityEngine;

/// <summary>
/// Measures the frame rate over each interval of real time into fps, which stays 0 until the first
/// interval ends. verbose logs each reading.
/// </summary>
public class HUDFPS : MonoBehaviour {
	public static float fps;
	public bool verbose;
	public float interval = 0.5f;

	private float start;
	private int frames;

	void Start() {
		start = Time.realtimeSinceStartup;
	}

	void Update() {
		frames++;
		float elapsed = Time.realtimeSinceStartup - start;
		if (elapsed < interval)
			return;
		fps = frames / elapsed;
		frames = 0;
		start = Time.realtimeSinceStartup;
		if (verbose)
			Debug.Log("FPS: " + fps.ToString("F1"));
	}
}
