/*
 * Attaches two world-anchored HUD buttons to this object and shows them only while a Digger is
 * inside its trigger collider. Start finds the UI camera, spawns both buttons from the same prefab
 * with their own offsets and labels, and hides them. Releasing the talk button opens a
 * confirmation box: its first button opens a rating link, and its second closes the box and brings
 * the buttons back. Releasing the convert button opens a ConvertPanel bound to this trigger.
 * Either release hides both buttons.
 */
using UnityEngine;

public class RatingTrigger : MonoBehaviour {

	public Vector3 talkOffset;
	public Vector3 convertOffset;

	/// <summary>
	/// Camera of the scene's UICamera; the buttons are parented under it, and UIAttacher uses it to
	/// keep them following this object.
	/// </summary>
	Camera uiCamera;

	GameObject talkButton;
	GameObject convertButton;

	// Use this for initialization
	void Start ()
	{
		uiCamera = GameObject.FindObjectOfType<UICamera>().GetComponent<Camera>();

		InitTalkButton();
		InitConvertButton();
	}

	public void InitTalkButton() {
		// Each button is a fresh instance of the shared prefab; its UIAttacher keeps it at
		// talkOffset from this object on screen.
		talkButton = NGUITools.AddChild(uiCamera.gameObject, (GameObject) Resources.Load("Prefabs/HUD/EnvironmentButton"));
		UIAttacher attacher = talkButton.AddComponent<UIAttacher>();
		attacher.TargetObj = this.gameObject;
		attacher.UICamera = uiCamera;
		attacher.offset = talkOffset;

		talkButton.GetComponentInChildren<UILabel>().text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_TALK");

		UIEventListener listener = UIEventListener.Get(talkButton);
		if(listener)
		{
			// A press only plays a click sound; the action runs on release.
			listener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				}
				else {
					SetupConfirmationBox();
					HideButtons();
				}
			};
		}
		// Stays hidden until OnTriggerEnter sees a Digger.
		NGUITools.SetActiveSelf(talkButton, false);
	}

	public void InitConvertButton() {
		convertButton = NGUITools.AddChild(uiCamera.gameObject, (GameObject) Resources.Load("Prefabs/HUD/EnvironmentButton"));
		UIAttacher attacher = convertButton.AddComponent<UIAttacher>();
		attacher.TargetObj = this.gameObject;
		attacher.UICamera = uiCamera;
		attacher.offset = convertOffset;

		convertButton.GetComponentInChildren<UILabel>().text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_CONVERT");

		UIEventListener listener = UIEventListener.Get(convertButton);
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				}
				else {
					GameObject convertPanel = Singleton<GameManager>.Instance.MetaHud.AddNewPanel((GameObject) Resources.Load("Prefabs/HUD/ConvertPanel"));
					convertPanel.GetComponent<ConvertPanel>().Init(this);

					HideButtons();
				}
			};
		}
		NGUITools.SetActiveSelf(convertButton, false);
	}

	void OnTriggerEnter(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		// Colliders without a Digger component are ignored.
		if(digger) {
			NGUITools.SetActiveSelf(talkButton, true);
			NGUITools.SetActiveSelf(convertButton, true);
		}
	}

	void OnTriggerExit(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		if(digger) {
			NGUITools.SetActiveSelf(talkButton, false);
			NGUITools.SetActiveSelf(convertButton, false);
		}
	}

	public void SetupConfirmationBox() {
		MetaHUDManager hud = Singleton<GameManager>.Instance.MetaHud;
		GameObject boxGO = hud.AddNewPanel((GameObject) Resources.Load("Prefabs/HUD/ConfirmationBox"));
		ConfirmationBox box = boxGO.GetComponent<ConfirmationBox>();

		box.title.text = string.Empty;
		box.label.text = Singleton<GameManager>.Instance.StrFactory.GetString("MSG_RATE");
		box.button1.GetComponentInChildren<UILabel>().text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_RATE");
		box.button2.GetComponentInChildren<UILabel>().text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_CLOSE");

		UIEventListener listener = UIEventListener.Get(box.button1);
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				}
				else {
					Application.OpenURL("http://store.example/rate");
				}
			};
		}

		listener = UIEventListener.Get(box.button2);
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				}
				else {
					// Closing clears the GUI input flag and the modal notice, restores the buttons
					// and removes the box; the rate button leaves the box open.
					StrataHUDManager.GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.NotifyModal(false);

					ShowButtons();

					NGUITools.Destroy(box.gameObject);
				}
			};
		}
	}

	public void ShowButtons() {
		NGUITools.SetActiveSelf(talkButton, true);
		NGUITools.SetActiveSelf(convertButton, true);
	}

	public void HideButtons() {
		NGUITools.SetActiveSelf(talkButton, false);
		NGUITools.SetActiveSelf(convertButton, false);
	}
}
