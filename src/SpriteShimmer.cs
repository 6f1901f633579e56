using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Makes a decoration glint by pulsing its sprite brighter and back, starting from the colour the
/// sprite has when the pulse starts.
/// </summary>
public class SpriteShimmer : MonoBehaviour {
	public float brightness = 0.3f;
	public float duration = 1f;

	private Tweener tween;

	void Update() {
		if (tween != null)
			return;
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		Color c = sprite.color;
		Color bright = new Color(c.r + brightness, c.g + brightness, c.b + brightness, c.a);
		tween = HOTween.To(sprite, duration, new TweenParms().Prop("color", bright).Loops(-1, LoopType.Yoyo));
	}

	/// <summary>
	/// Puts the colour back and stops, so the next pulse starts from whatever colour is set next.
	/// </summary>
	public void Reset() {
		if (tween == null)
			return;
		HOTween.Rewind(tween);
		HOTween.Kill(tween);
		tween = null;
	}
}
