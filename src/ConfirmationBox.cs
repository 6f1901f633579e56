/*
 * Holds a confirmation dialog's labels and two buttons; Awake turns on HUD GUI input mode and
 * reports a modal to the game manager.
 */
using UnityEngine;

public class ConfirmationBox : MonoBehaviour
{
	public UILabel label;

	public UILabel title;

	public GameObject button1;

	public GameObject button2;

	private void Awake()
	{
		StrataHUDManager.GUI_INPUT_MODE = true;
		Singleton<GameManager>.Instance.NotifyModal(true);
	}
}
