/*
 * Shows a talk button over this object while a Digger is inside its trigger, and opens a dialogue
 * panel with a random message when pressed. Start builds the button under the UI camera and pins
 * it here with a UIAttacher, then InitTalkButton wires the press handler and hides the button.
 * Entering shows it only once CheckTutorial passes; leaving hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogueTrigger : MonoBehaviour {

	public string title;
	public List<string> messages;

	public Vector3 offset;
	public bool showOnce;

	private Camera uiCamera;
	private GameObject talkButton;

	private IdleAnimPlayer idlePlayer;
	private tk2dSpriteAnimator anim;

	private void Start()
	{
		uiCamera = FindObjectOfType<UICamera>().GetComponent<Camera>();
		talkButton = NGUITools.AddChild(uiCamera.gameObject, 
			Resources.Load("Prefabs/HUD/EnvironmentButton") as GameObject);

		idlePlayer = GetComponent<IdleAnimPlayer>();
		anim = GetComponent<tk2dSpriteAnimator>();

		UIAttacher attacher = talkButton.AddComponent<UIAttacher>();
		attacher.TargetObj = gameObject;
		attacher.UICamera = uiCamera;
		attacher.offset = offset;

		InitTalkButton();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!CheckTutorial())
			return;

		Digger digger = other.gameObject.GetComponent<Digger>();
		if (digger)
		{
			NGUITools.SetActiveSelf(talkButton, true);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		if (digger)
		{
			NGUITools.SetActiveSelf(talkButton, false);
		}
	}

	public void InitTalkButton()
	{
		talkButton.GetComponentInChildren<UILabel>().text = 
			Singleton<GameManager>.Instance.StrFactory.GetString("UI_TALK");

		UIEventListener listener = UIEventListener.Get(talkButton);
		if (listener)
		{
			// Assignment replaces any earlier handler, so calling InitTalkButton again does not
			// stack them. Integer Random.Range excludes its upper bound, so with 3 messages the
			// index is 0, 1 or 2.
			listener.onPress = delegate(GameObject go, bool pressed) {
				if (messages == null)
					return;

				anim.Play("Talk");

				GameObject panel = NGUITools.AddChild(uiCamera.gameObject, 
					Resources.Load("Prefabs/HUD/DialoguePanel") as GameObject);

				DialoguePanel dialoguePanel = panel.GetComponent<DialoguePanel>();
				// The idle animation stays off from this press until the panel closes.
				dialoguePanel.closeRoutine = delegate() {
					if (idlePlayer != null)
						idlePlayer.enabled = true;
				};

				if (gameObject.name == "MetaProjectoHead")
				{
					AchievementManager.PostTalkProgress();
				}

				// A one-off trigger gives the panel no button and removes this component, so this
				// script never offers the button again.
				if (showOnce)
				{
					dialoguePanel.Init( Singleton<GameManager>.Instance.StrFactory.GetString(title), 
						messages[UnityEngine.Random.Range(0, messages.Count)], null);

					Destroy(this);
				}
				else
				{
					dialoguePanel.Init( Singleton<GameManager>.Instance.StrFactory.GetString(title), 
						messages[UnityEngine.Random.Range(0, messages.Count)], talkButton);
				}

				if (idlePlayer != null)
					idlePlayer.enabled = false;

				NGUITools.SetActiveSelf(talkButton, false);
			};
		}

		NGUITools.SetActiveSelf(talkButton, false);
	}

	public bool CheckTutorial()
	{
		// Only MetaLevel1 waits for the GATHER tutorial; every other level passes.
		if (Application.loadedLevelName == "MetaLevel1")
		{
			if (Singleton<GameManager>.Instance.tutorialHandler.IsDone(TutorialType.GATHER))
				return true;
		}
		else
			return true;

		return false;
	}

}
