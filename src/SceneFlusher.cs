using UnityEngine;

/// <summary>
/// The only script of the SceneFlusher scene. Every fade ends in that scene, and this goes on to
/// the scene SceneFader kept.
/// </summary>
public class SceneFlusher : MonoBehaviour {
	void Start() {
		Application.LoadLevel(SceneFader.sceneName);
	}
}
