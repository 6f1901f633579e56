/*
 * Runs the head's part of the closing scene: StartAnim brings the head in, fires the first set of
 * bolts and leaves it bobbing, and StartDialogue plays three lines of text, a second set of bolts,
 * a screen fade and a final label. The bolt, crack, hit-tile and stack-tile lists are matched by
 * index, so each bolt's explosion lands on the entry with the same index in the companion list.
 * Frame events from the head's animator are played as sounds through the shared manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

namespace ClosingAnims
{
	public class HeadAnimHandler : MonoBehaviour
	{
		public StringsFactory strFactory;

		public UILabel dialLabel;
		public UILabel endedLabel;

		public tk2dSprite head;
		public tk2dSpriteAnimator headAnim;
		
		public List<tk2dSprite> bolts;
		public List<tk2dSprite> secondBolts;
		public List<tk2dSprite> hitTiles;
		public List<tk2dSprite> cracks;
		public List<tk2dSprite> stackTiles;

		public SFXManager sfxManager;
		public ScreenFader fader;

		void Awake ()
		{
			headAnim.AnimationEventTriggered = AnimationEventHandler;
		}

		public IEnumerator StartAnim ()
		{	
			/* Move towards screen */
			HOTween.To(head.transform, 1.5f, new TweenParms().Prop("position", new Vector3(.5935204f, .5724754f, -1f)));

			yield return new WaitForSeconds(2.5f);

			// Every bolt fires in the same frame; only one laser sound plays for the whole volley.
			for(int i = 0; i < bolts.Count; i++)
				AnimateBolt(i);

			sfxManager.Play("Laser", 1f);
			
			yield return new WaitForSeconds(.8f);

			/* Hide blue pillar */
			for(int i = 0; i < hitTiles.Count; i++)
			{
				hitTiles[i].color = Color.clear;
				cracks[i].color = Color.clear;
			}

			/* Stretching animation */
			HOTween.To(head.transform, 1f, new TweenParms()
				.Prop("position", new Vector3(0f, -.2f, 0f), true)
				.Loops(-1, LoopType.Yoyo)
				.Ease(EaseType.EaseInOutQuad));

			yield return new WaitForSeconds(2f);

			/* Cracks on blue reset */
			for(int i = 0; i < hitTiles.Count; i++)
			{
				// Only the hit tiles return to gray; the cracks stay hidden.
				hitTiles[i].color = new Color(0.674f, 0.674f, 0.674f, 1f);
			}
			yield return null;
		}

		public void AnimateBolt (int index)
		{
			bolts[index].color = new Color(0.4f, 1f, 0f, 1f);

			HOTween.To(bolts[index], 0.2f, new TweenParms()
				.Prop("scale", new Vector3(0.09959036f, 1.775222f, 1f))
				.Ease(EaseType.EaseInOutExpo)
				.OnComplete(() => {
					HOTween.To(bolts[index], 0.15f, new TweenParms()
						.Prop("color", new Color (1f, 1f, 1f, 0f)));

					// Each explosion object lives 0.55 s and is placed on the crack that has the
					// same index as the bolt.
					GameObject explosion = Instantiate(Resources.Load("Prefabs/Traps/CaveInExplosion"), cracks[index].transform.position, Quaternion.identity) as GameObject;

					Destroy(explosion, 0.55f);

					cracks[index].color = Color.white;
				}));

			// This runs when the bolt is fired, before its tween completes, so every stack tile is
			// set to gray once per bolt.
			foreach(tk2dSprite stack in stackTiles)
				stack.color = new Color(0.674f, 0.674f, 0.674f, 1f);
		}

		public void AnimateSecondeBolt (int index)
		{
			secondBolts[index].color = new Color(0.4f, 1f, 0f, 1f);

			float size = 0f;

			// Each index gets its own stretch length; for example, index 1 grows to a y scale of
			// 1.06 over 0.2 s.
			switch(index)
			{
			case 0:
				size = 1.5f;
				break;
			case 1:
				size = 1.06f;
				break;
			case 2:
				size = 0.9f;
				break;
			case 3:
				size = 0.9f;
				break;
			case 4:
				size = 1.2f;
				break;
			}

			HOTween.To(secondBolts[index], 0.2f, new TweenParms()
				.Prop("scale", new Vector3(0.09959036f, size, 1f))
				.Ease(EaseType.EaseInOutExpo)
				.OnComplete(() => {
					HOTween.To(secondBolts[index], 0.15f, new TweenParms()
						.Prop("color", new Color (1f, 1f, 1f, 0f)));
					
					GameObject explosion = Instantiate(Resources.Load("Prefabs/Traps/CaveInExplosion"), stackTiles[index].transform.position, Quaternion.identity) as GameObject;
					
					Destroy(explosion, 0.55f);
					
					// This clearing runs in the completion callback, after the gray reset further
					// down has already run, so the hit stack tile ends up hidden.
					stackTiles[index].color = Color.clear;
				}));
			
			foreach(tk2dSprite stack in stackTiles)
			   stack.color = new Color(0.674f, 0.674f, 0.674f, 1f);
		}

		/// <summary>
		/// From start to the final label this waits 1 + 3.5 + 0.5 + 0.5 + 1 + 3.5 + 0.5 + 3.5 + 1.5
		/// + 3.5 = 19.5 s. The main sequencer allows 22 s for this stage, so the ending panel
		/// appears about 2.5 s after the label.
		/// </summary>
		public IEnumerator StartDialogue ()
		{
			yield return new WaitForSeconds(1f);

			headAnim.Play("Talk");

			dialLabel.text = strFactory.GetString("DIAL_ENDING_1");

			HOTween.To(dialLabel, 1.5f, new TweenParms().Prop("color", Color.white));

			yield return new WaitForSeconds(3.5f);

			// Each line is held for 3.5 s: 1.5 s of fade-in, then 2 s fully shown.
			headAnim.Stop();

			/* Hide dialogue */
			HOTween.To(dialLabel, 1.5f, new TweenParms().Prop("color", Color.clear));

			/* Camera move to give space for pillars */
			HOTween.To(Camera.main.transform, 1.5f, new TweenParms().Prop("position", new Vector3(0.6f, 0f, 0f), true));
			
			yield return new WaitForSeconds(.5f);

			// The head is flipped between the camera move and the second volley, each half a
			// second apart.
			head.FlipX = true;

			yield return new WaitForSeconds(.5f);

			for(int i = 0; i < secondBolts.Count; i++)
				AnimateSecondeBolt(i);

			sfxManager.Play("Laser", 1f);

			yield return new WaitForSeconds(1f);
			
			headAnim.Play("Talk");

			dialLabel.text = strFactory.GetString("DIAL_ENDING_2");

			HOTween.To(dialLabel, 1.5f, new TweenParms().Prop("color", Color.white));

			yield return new WaitForSeconds(3.5f);

			headAnim.Stop();

			HOTween.To(dialLabel, 1.5f, new TweenParms().Prop("color", Color.clear));

			yield return new WaitForSeconds(.5f);

			headAnim.Play("Talk");

			dialLabel.text = strFactory.GetString("DIAL_ENDING_3");

			HOTween.To(dialLabel, 1.5f, new TweenParms().Prop("color", Color.white));
			yield return new WaitForSeconds(3.5f);
			
			headAnim.Stop();
			
			HOTween.To(dialLabel, 1.5f, new TweenParms().Prop("color", Color.clear));
			yield return new WaitForSeconds(1.5f);

			// The fader runs for 5.5 s, and the ended label is shown 3.5 s into it.
			fader.Init(5.5f);

			yield return new WaitForSeconds(3.5f);

			endedLabel.text = strFactory.GetString("DIAL_ENDING_4");

			NGUITools.SetActiveSelf(endedLabel.gameObject, true);

			yield return null;
		}

		void AnimationEventHandler (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
		{
			StartCoroutine(PlaySound(animator, clip, frameNum));
		}

		public IEnumerator PlaySound (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
		{
			string sfxKey = clip.GetFrame(frameNum).eventInfo;
			float volume = 1f;

			sfxManager.Play(sfxKey, volume);
			
			yield return null;
		}
	}
}
