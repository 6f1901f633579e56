/*
 * Keeps spawning drifting, fading dots around the object named "DiggerAni", cycling through the
 * sprites in dots. Start calls DotStart once. DotStart then starts DotsGo for the current dot and
 * NextDot, which waits and calls DotStart again, so the loop never ends. dotNum is the shared
 * cursor into dots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class AtlanDotsAnim : MonoBehaviour {
	//	VARIABLES
	public float		waitTime;
	private int			dotNum;
	public List<GameObject> dots = new List<GameObject>();
	private GameObject	center;

	//	STARTUP
	void Start() {
		center = GameObject.Find("DiggerAni");

		DotStart();
	}
	
	private void DotStart() {
		// Wraps the cursor, so with three dots the order is 0, 1, 2, 0, 1, and so on.
		if (dotNum >= dots.Count || dotNum < 0) {
			dotNum = 0;
		}
		// DotsGo runs up to its first yield inside this call, so it reads dots[dotNum] before the
		// increment below.
		StartCoroutine("DotsGo");
		StartCoroutine("NextDot");
		
		dotNum++;
	}
		
//	NEXT
	IEnumerator NextDot() {
		// The interval is 75% to 125% of waitTime, so with waitTime 2 a new dot starts every 1.5
		// to 2.5 seconds.
		yield return new WaitForSeconds(waitTime*Random.Range(0.75f,1.25f));
		DotStart();
	}	
	
//	DOTS GO
	IEnumerator DotsGo() {
		Vector3	startLoc = center.transform.position;
		float rangeX = Random.Range(-2.5f, 2.5f);
		float rangeY = Random.Range(-3f, 3f);
		// The dot lands within 2.5 units sideways and 3 units vertically of the center, shifted
		// one unit along z.
		startLoc += new Vector3(rangeX, rangeY, 1);
		
		GameObject dot = dots[dotNum];
		tk2dSprite	dotSpr = dot.GetComponent<tk2dSprite>();
		
		dot.transform.position = startLoc;
		dotSpr.color = new Color(1, 1, 1, 0);
		dotSpr.scale = new Vector3(0.25f, 0.25f, 1);
		
		float	dotTime		= Random.Range(3f, 5f);
		float	dotScale	= Random.Range(0.8f, 2.2f);
		
		int		randEase	= Random.Range(1, 6);
		EaseType	myEase;
		switch(randEase) {
			case 1:	myEase = EaseType.EaseInQuad;				break;	
			case 2:	myEase = EaseType.EaseInOutCubic;			break;	
			case 3:	myEase = EaseType.EaseOutBounce;			break;	
			case 4:	myEase = EaseType.EaseInExpo;				break;	
			case 5:	myEase = EaseType.EaseOutQuad;				break;	
			case 6:	myEase = EaseType.EaseInBack;				break;	
			default:myEase = EaseType.Linear;					break;	
		}
		
		Color	newCol	= new Color(Random.Range(0.4f, 1), Random.Range(0.4f,1), Random.Range(0.4f, 1), Random.Range(0.075f, 0.35f));
		HOTween.To(dotSpr, dotTime, new TweenParms().Prop("color", newCol)
													.Prop("scale", new Vector3(dotScale, dotScale, 1))
													.Ease(myEase));
		
		//	MAKE A FLOATING MOVEMENT
		Vector3	floatPos = dot.transform.localPosition + new Vector3(Random.Range(-0.6f, 0.6f), Random.Range(0.2f, 1), 0);
		// Each dot lives for twice dotTime, 6 to 10 seconds in all: it appears and drifts over
		// dotTime, then fades back to transparent over another dotTime.
		HOTween.To(dot.transform, dotTime, new TweenParms().Prop("localPosition", floatPos)
													.Ease(EaseType.EaseOutQuad));
		
		//	WAIT FOR ALL FADES
		yield return new WaitForSeconds(dotTime);
		
		//	FADE OUT
		HOTween.To(dotSpr, dotTime, new TweenParms().Prop("color", new Color(1, 1, 1, 0))
													.Ease(EaseType.Linear));
		
		yield break;													
	}

	
}
