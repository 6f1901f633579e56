using UnityEngine;

/// <summary>
/// Moves the backgrounds sideways against the camera, nearer ones further. The camera is spawned
/// after the scene loads, so CameraHandler binds it through InitCam.
/// </summary>
public class BackgroundParallax : MonoBehaviour {
	public Transform[] backgrounds;
	public float parallaxScale = 0.5f;
	public float reductionFactor = 0.4f;

	private Transform cam;
	private Vector3 previousCamPos;

	/// <summary>
	/// Binds the scene's parallax to the main camera and puts back the saved background positions.
	/// </summary>
	public static void InitCam() {
		BackgroundParallax parallax = FindObjectOfType<BackgroundParallax>();
		if (parallax == null)
			return;
		parallax.cam = Camera.main.transform;
		parallax.previousCamPos = parallax.cam.position;
		Singleton<GameManager>.Instance.SaveUtil.LoadParallaxPositions(parallax);
	}

	void LateUpdate() {
		if (cam == null)
			return;
		float deltaX = previousCamPos.x - cam.position.x;
		for (int i = 0; i < backgrounds.Length; i++) {
			Vector3 pos = backgrounds[i].position;
			pos.x += deltaX * parallaxScale * (i * reductionFactor + 1);
			backgrounds[i].position = pos;
		}
		previousCamPos = cam.position;
	}
}
