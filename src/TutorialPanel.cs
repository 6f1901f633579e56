using UnityEngine;

/// <summary>
/// Shows a tile's tutorial picture and holds the camera on the tile until the digger leaves it.
/// Only one shows at a time.
/// </summary>
public class TutorialPanel : MonoBehaviour {
	public static bool tutorialActive;

	public UISprite image;

	public void Init(string spriteName, Vector3 camTarget) {
		tutorialActive = true;
		image.spriteName = spriteName;
		Singleton<GameManager>.Instance.CurrentDigger.CamHandler.FollowPos(camTarget);
	}

	public void DestroyRoutine() {
		tutorialActive = false;
		CameraHandler camHandler = Singleton<GameManager>.Instance.CurrentDigger.CamHandler;
		camHandler.forceFollow = false;
		camHandler.FollowDigger();
		NGUITools.Destroy(gameObject);
	}
}
