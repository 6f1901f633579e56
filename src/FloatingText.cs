/*
 * Shows text that drifts by offset over duration and then destroys itself.
 */
using UnityEngine;
using Holoville.HOTween;

public class FloatingText : MonoBehaviour {

	public void Init(string text, float duration, Vector3 offset)
	{
		UILabel label = GetComponent<UILabel>();
		label.text = text;

		// The fade waits 2 seconds and lasts duration minus 2, ending with the movement: duration
		// 5 fades from 2 to 5 seconds. Both tweens ignore time scale.
		HOTween.To(label, 
			duration - 2f, 
			new TweenParms()
				.Prop("color", Color.clear)
				.Delay(2f)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
		);

		HOTween.To(transform, 
			duration, 
			new TweenParms()
				.Prop("localPosition", offset, true)
				.Ease(EaseType.Linear)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
				.OnComplete(delegate() {
					NGUITools.Destroy(gameObject);
				}));

	}
}
