/*
 * Drives the digger character in the closing scene: it stops to notice the boulder, then walks on
 * and finally looks up, each step called from the main sequencer. Sprite-animation frame events
 * are routed to PlaySound, so any frame carrying event text plays that text as a sound key.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using System.Linq;

namespace ClosingAnims
{
	public class DiggerAnimHandler : MonoBehaviour
	{
		public tk2dSprite exclam;

		public SFXManager sfxManager;

		tk2dSpriteAnimator anim;
		tk2dSprite sprite;

		void Awake ()
		{
			sprite = GetComponent<tk2dSprite>();
			anim = GetComponent<tk2dSpriteAnimator>();
			// Assigning rather than adding replaces any earlier handler on this animator.
			anim.AnimationEventTriggered = AnimationEventHandler;
		}

		public IEnumerator LookAtBoulder ()
		{
			// Idle plays for half a second before the animator freezes on its current frame.
			anim.Play("Idle");

			yield return new WaitForSeconds(.5f);

			anim.Pause();

			sprite.FlipX = true;

			// EaseOutBack overshoots slightly, so the exclamation mark pops up past y 0.15 and
			// settles back.
			HOTween.To(exclam.transform, .5f, new TweenParms()
				.Prop("localPosition", new Vector3(0f, .15f, 0f))
				.Ease(EaseType.EaseOutBack));

			HOTween.To(exclam, .5f, new TweenParms()
				.Prop("color", new Color(1f, 1f, 1f, 1f)));

			sfxManager.Play("Exclamation", 1f);

			yield return null;
		}

		public void ResumeWalking()
		{
			sprite.scale = new Vector3(-1.2f, 1.2f, 1f);

			HOTween.To(exclam, .5f, new TweenParms()
				.Prop("color", new Color(1f, 1f, 1f, 0f)));

			sprite.FlipX = false;

			anim.Play("Walk");
			// Resume is needed because LookAtBoulder left the animator paused.
			anim.Resume();
		}

		void AnimationEventHandler (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
		{
			StartCoroutine(PlaySound(animator, clip, frameNum));
		}

		public IEnumerator PlaySound (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
		{
			// The frame's event text is used as the sound key, always at full volume.
			string sfxKey = clip.GetFrame(frameNum).eventInfo;
			float volume = 1f;
			
			sfxManager.Play(sfxKey, volume);

			yield return null;
		}

		public void Lookup ()
		{
			anim.Play("LookUp");
		}
	}
}
