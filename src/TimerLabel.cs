/*
 * Shows a CountdownTimer's remaining seconds, truncated to a whole number (3.7 shows as 3), once
 * Init supplies the timer. With disableAfter set, it removes itself and hides its object when the
 * timer elapses.
 */
using UnityEngine;

public class TimerLabel : MonoBehaviour {

	public bool disableAfter;

	UILabel label;

	CountdownTimer timer;

	bool started;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	public void Init(CountdownTimer timer) {
		this.timer = timer;
		started = true;
	}

	void Update()
	{
	if(started) {
			if(disableAfter && (timer == null || timer.HasElapsed())) {
				Destroy(this);
				NGUITools.SetActiveSelf(gameObject, false);
			}
			else {
				label.text = ((int) timer.GetRemainingTime()).ToString();
			}
		}
	}
}
