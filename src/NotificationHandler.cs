/*
 * Queues text messages and shows them one at a time. The window fades in, and each message slides
 * in and stays for Constants.NOTIF_WAIT_TIME before sliding out. The window hides once the queue
 * is empty.
 */
using UnityEngine;
using System.Collections;

public class NotificationHandler : MonoBehaviour {

	ArrayList messages;
	CountdownTimer timer;
	bool visible;

	[SerializeField]
	TweenColor windowTweener;
	[SerializeField]
	TweenPosition labelTweener;

	[SerializeField]
	UILabel label;

	void Awake()
	{
		messages = new ArrayList();
	}
	
	void Update ()
	{
		if(timer != null) {
			timer.Update();
			if(timer.HasElapsed()) {
				timer = null;
				labelTweener.PlayReverse();
				// Waits for the label's reverse tween to finish before taking the next message;
				// meanwhile timer is null and visible is still true, which stops a second
				// ShowNotification.
				Invoke("GetNextMessage", labelTweener.duration);
			}
		}
		else if(messages.Count > 0 && !visible) {
			ShowNotification();
		}
	}

	public void PushMessage(string message) {
		messages.Add(message);
	}

	private void ShowNotification() {
		visible = true;
		windowTweener.PlayForward();
		Invoke("GetNextMessage", windowTweener.duration);
	}

	private void HideNotification() {
		windowTweener.PlayReverse();
		visible = false;
	}

	public void GetNextMessage() {
		if(messages.Count > 0) {
			label.text = (string)messages[0];
			messages.RemoveAt(0);
			labelTweener.PlayForward();
			timer = new CountdownTimer(Constants.NOTIF_WAIT_TIME, false);
		}
		else {
			HideNotification();
		}
	}
}
