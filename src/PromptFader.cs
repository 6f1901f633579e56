/*
 * Fades a prompt's label, background and optional avatar in, holds them, then fades them out with
 * HOTween. StartTween runs the fade-ins. When the background's fade-in finishes, a CountdownTimer
 * of delay seconds opens an input window, and the fade-outs are queued to start after the same
 * delay. A press on the background followed by a release kills the running tweens and fades
 * everything out over one second. Awake stores each element's designed colour as its fade-in
 * target and then blanks them all.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PromptFader : MonoBehaviour {
	public UILabel label;
	public UISprite avatar;
	public UISprite bg;

	public Tweener labelTween;
	public Tweener avatarTween;
	public Tweener bgTween;

	private Color labelColor;
	private Color avatarColor;
	private Color bgColor;

	/// <summary>
	/// True between a press on the background and its release.
	/// </summary>
	private bool tapped;

	private bool canInput;
	private CountdownTimer inputTimer;

	void Awake()
	{
		labelColor = label.color;
		label.color = Color.clear;

		if(avatar != null) {
			avatarColor = avatar.color;
		}

		if(bg != null) {
			bgColor = bg.color;
		}

		ClearPromptSprites();
	}

	void Update()
	{
		CheckInput();

		if(inputTimer != null) {
			inputTimer.Update();
			if(inputTimer.HasElapsed()) {
				inputTimer = null;
				canInput = false;
			}
		}
	}

	public void CheckInput() {
		// A press taken in the window is still let go after it closes.
		if(canInput == false && !tapped) {
			return;
		}

		if(Input.GetMouseButtonDown(0) && UICamera.hoveredObject == bg.gameObject) {
			tapped = true;
			StrataHUDManager.GUI_INPUT_MODE = true;
		}

		if(Input.GetMouseButtonUp(0) && tapped) {
			tapped = false;
			canInput = false;
			inputTimer = null;
			
			KillTweens();
			FadeOutLabel(1f);
			FadeOutBg(1f);
			if(avatar != null) {
				FadeOutAvatar(1f);
			}

			StrataHUDManager.GUI_INPUT_MODE = false;
		}
	}

	public void StartTween(string text, float fadeInTime, float fadeOutTime, float delay) {
		label.text = text;

		// Stops any fade still running from an earlier prompt, so two tweens never drive the same
		// colour at once.
		KillTweens();
		if(avatar != null) {
			TweenAvatar(fadeInTime, fadeOutTime, delay);
		}
		if(bg != null) {
			TweenBg(fadeInTime, fadeOutTime, delay);
		}

		TweenLabel(fadeInTime, fadeOutTime, delay);
	}

	public void TweenAvatar(float fadeInTime, float fadeOutTime, float delay) {
		avatarTween = HOTween.To(avatar, fadeInTime, new TweenParms().Prop("color", avatarColor).Ease(EaseType.Linear).OnComplete(delegate()
		{
			FadeOutAvatar(fadeOutTime, delay);
		}));
	}

	public void TweenBg(float fadeInTime, float fadeOutTime, float delay) {
		bgTween = HOTween.To(bg, fadeInTime, new TweenParms().Prop("color", bgColor).Ease(EaseType.Linear).OnComplete(delegate()
		{
			// Only the background's fade-in opens the input window, so a prompt without bg never
			// accepts taps.
			canInput = true;
			inputTimer = new CountdownTimer(delay, false);
			FadeOutBg(fadeOutTime, delay);
		}));
	}

	public void TweenLabel(float fadeInTime, float fadeOutTime, float delay) {
		labelTween = HOTween.To(label, fadeInTime, new TweenParms().Prop("color", labelColor).Ease(EaseType.Linear).OnComplete(delegate()
		{
			FadeOutLabel(fadeOutTime, delay);
		}));
	}

	/// <summary>
	/// A delay of 0 starts the fade at once, as the tap path uses; the fade-in callbacks pass the
	/// prompt's hold delay instead.
	/// </summary>
	public void FadeOutLabel(float fadeOutTime, float delay = 0) {
		labelTween = HOTween.To(label, fadeOutTime, new TweenParms().Prop("color", Color.clear).Delay(delay).Ease(EaseType.Linear));
	}

	public void FadeOutBg(float fadeOutTime, float delay = 0) {
		bgTween = HOTween.To(bg, fadeOutTime, new TweenParms().Prop("color", Color.clear).Delay(delay).Ease(EaseType.Linear));
	}

	public void FadeOutAvatar(float fadeOutTime, float delay = 0) {
		avatarTween = HOTween.To(avatar, fadeOutTime, new TweenParms().Prop("color", Color.clear).Delay(delay).Ease(EaseType.Linear));
	}

	/// <summary>
	/// Hides every element at once without tweening and closes the input window.
	/// </summary>
	public void ClearPromptSprites() {
		KillTweens();
		canInput = false;

		label.color = Color.clear;

		if(avatar != null) {
			avatar.color = Color.clear;
		}

		if(bg != null) {
			bg.color = Color.clear;
		}
	}

	public void KillTweens() {
		if(labelTween != null) {
			labelTween.Kill();
		}

		if(avatarTween != null) {
			avatarTween.Kill();
		}

		if(bgTween != null) {
			bgTween.Kill();
		}
	}
}
