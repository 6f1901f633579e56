/*
 * Plays the closing scene's boulder: hidden at Start, then activated by StartAnim to rock back and
 * forth with its sound and a camera zoom, and later sent off-screen by the Fall coroutine. While
 * it rocks, each finished swing may call Rumble, which spawns a short-lived debris sprite under
 * the boulder. Fall must run after StartAnim, because its completion callback kills the rocking
 * tween on the same transform before destroying the boulder object.
 */
using System;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ClosingAnims
{
	public class BoulderHandler : MonoBehaviour
	{
		public tk2dSprite boulder;
		
		void Start ()
		{
			// Hidden until StartAnim reactivates it, so nothing shows before its sequence begins.
			boulder.gameObject.SetActive(false);
		}

		public void StartAnim ()
		{
			boulder.gameObject.SetActive(true);

			boulder.GetComponent<AudioSource>().Play();

			// Rotate the boulder 
			HOTween.To(boulder.transform, .5f, new TweenParms()
				.Prop("localEulerAngles", new Vector3(0f, 0f, -22.5f), true)
				.Loops(-1, LoopType.YoyoInverse)
				.Ease(EaseType.Linear)
				.OnStepComplete(() => {
					// The integer overload of Random.Range excludes its upper bound, so this
					// yields 0 or 1 and Rumble runs on about half of the swings.
					if(UnityEngine.Random.Range(0, 2) > 0) Rumble();
				}));

			/* Size increases */
			HOTween.To(Camera.main, .8f, new TweenParms().Prop("orthographicSize", 1.5f));
		}

		public IEnumerator Fall () 
		{
			yield return new WaitForSeconds(3.4f);

			// Relative move of (-2, -2) over 1.5 s; the boulder object is destroyed at the end, with
			// the looping rotation from StartAnim killed first so it does not outlive it.
			HOTween.To(boulder.transform, 1.5f, new TweenParms()
			           .Prop("position", new Vector3(-2f, -2f, 0f), true)
			           .Ease(EaseType.Linear)
			           .OnComplete(() => {
			               HOTween.Kill(boulder.transform);
			               GameObject.Destroy(boulder.gameObject);
			           }));

			yield return null;
		}

		public void Rumble ()
		{
			// The spawn point is the bottom-center of the rendered boulder, taking its z from this
			// handler's own transform.
			Vector3 boulderMin = boulder.GetComponent<Renderer>().bounds.min;
			Vector3 boulderMax = boulder.GetComponent<Renderer>().bounds.max;

			Vector3 midPos = new Vector3((boulderMin.x + boulderMax.x)/2f, boulderMin.y, transform.position.z);

			GameObject rumbleRef = Resources.Load("Prefabs/Markers/Rumble") as GameObject;

			GameObject rumbleObj = Instantiate(rumbleRef, midPos, Quaternion.identity) as GameObject;
			
			float randomPosX = UnityEngine.Random.Range(-.25f, .25f);
			
			Vector3 targetLocalPos = new Vector3(randomPosX, .575f, -.01f);

			// The tilt leans opposite to the drift: an offset of -0.1 gives +50 degrees, and +0.1
			// gives -50.
			Vector3 targetRot = randomPosX <= 0 ? new Vector3(0, 0, 50) : new Vector3(0, 0, -50);

			tk2dSprite tileSprite = rumbleObj.GetComponent<tk2dSprite>();
			tileSprite.color = Color.white;

			rumbleObj.transform.localEulerAngles = Vector3.zero;

			HOTween.To(rumbleObj.GetComponent<tk2dSprite>(), 1.75f, new TweenParms()
				.Prop("color", Color.clear)
				.OnComplete(() => {
					// The fade lasts 1.75 s, longer than the 1.25 s drift, so the object is
					// removed only after both tweens have finished.
					Destroy(rumbleObj);
				}));

			HOTween.To(rumbleObj.transform, 1.25f, new TweenParms()
				.Prop("localPosition", targetLocalPos, true)
				.Prop("localEulerAngles", targetRot));
		}
	}
}
