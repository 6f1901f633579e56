/*
 * Toggles an NGUI panel's clip region between its original size and targetSize with an iTween
 * value tween, keeping the clip center fixed.
 */
using UnityEngine;
using System.Collections;

public class ClipSizeTweener : MonoBehaviour {

	private UIPanel panel;
	private bool reverse;
	private Vector2 center;
	private Vector2 origSize;

	private UIScrollView scroll;

	public Vector2 targetSize;

	private void Awake()
	{
		panel = GetComponent<UIPanel>();
		scroll = GetComponent<UIScrollView>();

		// Center and starting size are read once here, so every resize keeps this center and
		// returns to this size.
		center = new Vector2(panel.baseClipRegion.x, panel.baseClipRegion.y);
		origSize = panel.GetViewSize();
	}

	// Update clip size bound
	public void UpdateClipSize(Vector2 newClipSize)
	{
		panel.baseClipRegion = new Vector4(center.x, center.y, newClipSize.x, newClipSize.y);
	}

	// Called when tween is completed
	public void CompleteTween()
	{
		scroll.ResetPosition();
		// Flipping after each finished tween makes the next TweenClipSize run the other way: first
		// origSize to targetSize, then back.
		reverse = !reverse;
	}

	// Do tween
	public void TweenClipSize()
	{
		Vector2 from = origSize;
		Vector2 to = targetSize;

		if (reverse == true)
		{
			from = targetSize;
			to = origSize;
		}

		Hashtable tweenParams = new Hashtable();
		tweenParams.Add("from", from);
		tweenParams.Add("to", to);
		tweenParams.Add("time", 0.2f);
		// iTween sends each interpolated Vector2 to UpdateClipSize and calls CompleteTween by name
		// on this object.
		tweenParams.Add("onupdate", "UpdateClipSize");
		tweenParams.Add("onupdatetarget", gameObject);
		tweenParams.Add("oncomplete", "CompleteTween");	
		iTween.ValueTo(gameObject, tweenParams);
	}
}
