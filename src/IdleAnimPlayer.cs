using UnityEngine;

/// <summary>
/// Plays the idle clip on this object's animator each time it is enabled, so the idle comes back
/// after DialogueTrigger has switched it off to talk.
/// </summary>
public class IdleAnimPlayer : MonoBehaviour {
	public string idleClip = "Idle";

	void OnEnable() {
		GetComponent<tk2dSpriteAnimator>().Play(idleClip);
	}
}
