/*
 * Shows a modal message that closes on the first full tap anywhere, then restores an optional
 * hidden button and runs an optional close callback.
 */
using UnityEngine;

public class DialoguePanel : MonoBehaviour {
	public VoidDelegate closeRoutine;
	public UILabel titleLabel;
	public UILabel messageLabel;
	private GameObject returnButton;
	private bool tapped;

	public void Init( string title, string message, GameObject returnButton = null) {
		StrataHUDManager.GUI_INPUT_MODE = true;
		if ( titleLabel != null) {
			titleLabel.text = title;
		}
		messageLabel.text = message;
		this.returnButton = returnButton;
	}

	private void Update() {
		if ( Input.GetMouseButtonDown( 0)) {
			tapped = true;
		}
		// The tapped flag is set only by a press seen in an earlier or the same frame, so a
		// release left over from the tap that opened the dialog does not close it.
		if ( Input.GetMouseButtonUp( 0) && tapped) {
			StrataHUDManager.GUI_INPUT_MODE = false;
			if ( returnButton != null) {
				NGUITools.SetActiveSelf( returnButton, true);
			}
			if ( closeRoutine != null) {
				closeRoutine();
			}
			NGUITools.Destroy( this.gameObject);
		}
	}
}
