/*
 * A modal message box with a localized OK button: Awake raises GUI_INPUT_MODE and tells
 * GameManager a modal is open, and pressing the button reverses both, runs the stored close
 * routine and destroys the box.
 */
using UnityEngine;

public class CustomMessageBox : MonoBehaviour {

	public UILabel label;
	public GameObject closeButton;
	public delegate void CloseRoutine();

	private CloseRoutine closeRoutine;

	void Awake()
	{
		StrataHUDManager.GUI_INPUT_MODE = true;
		Singleton<GameManager>.Instance.NotifyModal(true);
	}
	
	public void SetCloseRoutine(CloseRoutine routine)
	{
		closeRoutine = routine;

		// Initialize close button
		closeButton.GetComponentInChildren<UILabel>().text = 
			Singleton<GameManager>.Instance.StrFactory.GetString("UI_OK");

		UIEventListener listener = UIEventListener.Get(closeButton);
		if (closeButton)
		{
			// Acts on press down, not release; the close routine is called without a check, so one
			// must be set first.
			listener.onPress += delegate(GameObject obj, bool pressed) {
				if (pressed)
				{
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
					StrataHUDManager.GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.NotifyModal(false);
					closeRoutine();	
					NGUITools.Destroy(this.gameObject);
				}
			};
		}
	}
}
