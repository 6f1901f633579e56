/*
 * Starts three endlessly pulsing light rays after a 5.5 s delay. Each ray yoyos between its
 * current color and scale and its own targets, with its own period, so the three stay out of step.
 * The list needs at least three entries, and each tween gets an id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

namespace ClosingAnims
{
	public class RayAnimHandler : MonoBehaviour
	{
		public List<tk2dSprite> rays;

		public IEnumerator StartAnim ()
		{
			// The coroutine only waits before creating the tweens; it ends right after they are
			// set up.
			yield return new WaitForSeconds(5.5f); 

			HOTween.To(rays[0], 2.5f, new TweenParms()
				.Prop("color", new Color(1f, 1f, 1f, 0.25f))
				.Prop("scale", new Vector3(1.5f, 1.5f, 1f))
				.Id("RayAnim1")
				.Loops(-1, LoopType.Yoyo)
				.Ease(EaseType.Linear));
		
			HOTween.To(rays[1], 3.2f, new TweenParms()
				.Prop("color", new Color(1f, 1f, 1f, 0.4f))
				.Prop("scale", new Vector3(2.11f, 1.65f, 1f))
				.Id("RayAnim2")
				.Loops(-1, LoopType.Yoyo)
				.Ease(EaseType.Linear));
			
			HOTween.To(rays[2], 4.2f, new TweenParms()
				.Prop("color", new Color(1f, 1f, 1f, 0.6f))
				.Prop("scale", new Vector3(3.5f, 1.94f, 1f))
				.Id("RayAnim3")
				.Loops(-1, LoopType.Yoyo)
				.Ease(EaseType.Linear));

			yield return null;
		}
	}
}
