using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the latest messages sent through GameManager.Log for showing on screen. GameManager adds it
/// only with Constants.ON_SCREEN_DEBUG.
/// </summary>
public class OnScreenLogger : MonoBehaviour {
	private const int MAX_LINES = 20;

	public List<string> lines = new List<string>();

	public void HandleLog(string message) {
		lines.Add(message);
		if (lines.Count > MAX_LINES)
			lines.RemoveAt(0);
		Debug.Log(message);
	}
}
