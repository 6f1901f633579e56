/*
 * Shows a modal message that blocks game input from Awake until the first mouse-button release,
 * then clears the modal flags, runs the optional postRoutine and destroys itself.
 */
using UnityEngine;

public class ModalPrompt : MonoBehaviour {
	public UILabel label;

	public VoidDelegate postRoutine;

	void Awake()
	{
		StrataHUDManager.GUI_INPUT_MODE = true;
		Singleton<GameManager>.Instance.NotifyModal(true);
	}

	void Update()
	{
		if(Input.GetMouseButtonUp(0)) {
			StrataHUDManager.GUI_INPUT_MODE = false;
			Singleton<GameManager>.Instance.NotifyModal(false);
			if(postRoutine != null) {
				postRoutine();
			}
			NGUITools.Destroy(this.gameObject);
		}
	}

	public void Init(string text, VoidDelegate postRoutine) {
		label.text = text;
		this.postRoutine = postRoutine;
	}
}
