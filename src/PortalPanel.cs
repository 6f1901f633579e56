/*
 * Asks the player to confirm travel to another scene. Both buttons respond to press events:
 * pressing down plays the click and enters GUI input mode, and releasing acts. Releasing confirm
 * fades to targetScene over 1.5 seconds, while releasing cancel destroys only this panel. Callers
 * fill the title and text through SetTitle and SetContent, and set the destination through
 * TargetScene.
 */
using UnityEngine;

public class PortalPanel : MonoBehaviour {
	[SerializeField] private GameObject confirmButton;
	[SerializeField] private GameObject cancelButton;
	
	// panel title and description fields.
	[SerializeField] private UILabel title;
	[SerializeField] private UILabel content;
	
	// target scene this panel links to.
	[SerializeField] private string targetScene;
	
	void Awake() {
		InitConfirmButton();
		InitCancelButton();
	}
	
	public string TargetScene {
		get {
			return targetScene;
		}
		set {
			targetScene = value;
		}
	}
	
	private void InitConfirmButton() {
		confirmButton.GetComponentInChildren<UILabel>().text = 
			Singleton<GameManager>.Instance.StrFactory.GetString("UI_OK");
		
		UIEventListener listener = UIEventListener.Get(confirmButton);
		if (listener) {
			listener.onPress += delegate(GameObject obj, bool state) {
				if ( state ) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1.0f);
					StrataHUDManager.GUI_INPUT_MODE = true;
				} else {
					// Clears the initialized mark before the fade starts; the panel itself is not
					// destroyed here.
					Singleton<GameManager>.Instance.UnmarkAsInitialized();
					GameManager.FadeTransition(targetScene, 1.5f, false);
					StrataHUDManager.GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.NotifyModal(false);
				}
			};
		}
	}
	
	private void InitCancelButton() {
		cancelButton.GetComponentInChildren<UILabel>().text = 
			Singleton<GameManager>.Instance.StrFactory.GetString("UI_CANCEL");
		
		UIEventListener listener = UIEventListener.Get(cancelButton);
		if (listener) {
			listener.onPress += delegate(GameObject obj, bool state) {
				if ( state ) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1.0f);
					StrataHUDManager.GUI_INPUT_MODE = true;
				} else {
					StrataHUDManager.GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.NotifyModal(false);
					// Leaves modal mode before removing the panel, so input returns to the game.
					NGUITools.Destroy(gameObject);
				}
			};
		}
	}
	
	public void SetTitle(string text) {
		title.text = text;
	}
	
	public void SetContent(string text) {
		content.text = text;
	}
}
