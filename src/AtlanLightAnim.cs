/*
 * Animates sun shafts above myParent, cycling through the sprites in suns. Start fills in defaults
 * and calls SunStart, which starts Sunlight for the current shaft. Sunlight calls SunStart again,
 * so shafts chain forever. The first four shafts start a quarter of a shaft's life apart, and
 * later ones add a jittered waitTime to that gap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class AtlanLightAnim : MonoBehaviour {
	//	VARIABLES
	public float		waitTime;
	private int			sunNum;
	private int			revisions;
	public float		rangeX1;
	public float		rangeX2;
	public GameObject	myParent;
	public List<GameObject> suns = new List<GameObject>();
	
	//	STARTUP
	void Start() {
		if (myParent == null) {
			// Defaults to the hierarchy root, whose position anchors every shaft.
			myParent = transform.root.gameObject;
		}
		
		revisions = 0;
		
		// Set before the first SunStart, so the first shaft uses the default range too.
		if (rangeX1 == 0 || rangeX2 == 0) {
			rangeX1 = -6;
			rangeX2 = 5;
		}
		
		SunStart();
	}
	
	private void SunStart() {
		if (sunNum >= suns.Count || sunNum < 0) {
			sunNum = 0;
		}
			
		StartCoroutine("Sunlight");
		
		sunNum++;
	}	
	
	IEnumerator Sunlight() {
		revisions++;
		
		//	SET UP SHAFT
		GameObject shaft	= suns[sunNum];
		tk2dSprite	shaftSpr= shaft.GetComponent<tk2dSprite>();
		
		// Shafts appear 6.5 units above the parent, and between rangeX1 and rangeX2 sideways from
		// it.
		Vector3	parPos	= myParent.transform.position;
		
		//	HIDE EVERYTHING
		shaft.transform.eulerAngles	= new Vector3(0, 0, 20);
		shaftSpr.scale				= new Vector3(1, 0, 1);
		shaftSpr.color				= new Color(1, 1, 1, 0);
		
		//	CALC SOME VECTORS
		float setX = parPos.x + Random.Range(rangeX1, rangeX2);
		float setY = parPos.y + 6.5f;
		shaft.transform.position = new Vector3(setX, setY, 0);
		
		//	HOTWEEN SHAFT
		float	shaftPow	= Random.Range(0.75f, 1.25f);
		float	scaleX		= Random.Range(3f, 6f);
		float	scaleY		= shaftPow*7;
		float	colorPow	= shaftPow*0.1675f;
		float	lasts		= 10*shaftPow;
		// With shaftPow 1, the shaft grows to 7 units tall and lasts 10 seconds. The yoyo colour
		// loop fades it in to alpha 0.1675 over lasts, then back out over another lasts.
		HOTween.To(shaftSpr, lasts, new TweenParms().Prop("color", new Color(1, 1, 1, colorPow))
													.Loops(2, LoopType.Yoyo)
													.Ease(EaseType.Linear));
		HOTween.To(shaftSpr, lasts, new TweenParms().Prop("scale", new Vector3(scaleX, scaleY, 1))
													.Ease(EaseType.Linear));
		
		yield return new WaitForSeconds(lasts*0.25f);
		
		//	PLAY ROTATION
		float	shaftRot	= Random.Range(17f, 23f);
		
		// Starts after a quarter of lasts and swings from 20 degrees to 17 to 23 and back. It
		// loops 2 or 3 times, because the int Random.Range excludes its maximum.
		HOTween.To(shaft.transform, lasts*0.75f, new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, shaftRot))
																.Ease(EaseType.Linear)
																.Loops(Random.Range(2, 4), LoopType.Yoyo));
		
		//	WAIT
		if (revisions > 4) {
			yield return new WaitForSeconds(waitTime*Random.Range(0.75f,1.25f));
		}
		SunStart();
				yield break;
	}	
}
