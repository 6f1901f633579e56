/*
 * Runs optional decorative animations on a sprite: steady rotation, periodic 90-degree flips,
 * bobbing, scale pulsing, alpha looping, random zap flashes, teleporting through a list of
 * positions, and turning to face the digger. Start caches the digger and sprite, then BeginAnims
 * starts the looping HOTween tweens and seeds the zap, teleport and flip countdowns. Update counts
 * those down and fires the one-shot effects. StopAnims rewinds and kills all six stored tweens,
 * and OnDespawned calls it.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class DecoAnims : MonoBehaviour
{
	public bool rotate;
	public float rotateSpeed;
	
	public bool flipper;
	public float flipWait;
	public float flipDuration;
	public EaseType flipEase;
	private CountdownTimer flipTimer;
	
	public bool bob;
	public float bobSpeed;
	public float bobX;
	public float bobY;
	public EaseType bobEase;
	public int bobLoopNum;
	public LoopType bobLoop;
	
	public bool lookChar;
	private Transform digChar;
	
	public bool pulseSize;
	public EaseType pulseEase;
	public Vector3 pulseAmount;
	public float pulseTime;
	public int pulseLoopNum;
	public LoopType pulseLoop;
	
	public bool alpha;
	public float alphaMin;
	public float alphaMax;
	public float alphaTime;
	public int alphaLoopNum;
	public LoopType alphaLoop;
	
	public bool zapper;
	public float zapFrequency;
	private float zapFreqTemp;
	public float zapLength;
	public float zapAlpha;
	public bool zapNoRot;
	
	public bool teleporter;
	public bool teleRandom;
	public bool teleAlphaSafe;
	private int telePos;
	public float teleFrequency;
	private float teleFreqTemp;
	public List<Vector3> teleList;
	
	private Tweener flipTween;
	private Tweener bobTween;
	private Tweener pulseTween;
	private Tweener alphaTween;
	private Tweener zapTween;
	private Tweener teleportTween;
	
	[HideInInspector]
	public bool despawned;
	
	private tk2dSprite thisSprite;
	
	private void Start()
	{
		if(GameObject.Find("DiggerAni")) digChar = GameObject.Find("DiggerAni").transform;
		thisSprite = gameObject.GetComponent<tk2dSprite>();
		telePos = 0;
		BeginAnims();
	}
	
	private void OnDespawned()
	{
		//prevent flipper to continue on despawn
		StopAnims();
		despawned = true;
	}
	
	public void BeginAnims()
	{
		if(bob)
		{
			Vector3 endPos = transform.position + new Vector3(bobX,bobY,0);
			bobTween = HOTween.To(transform, bobSpeed, new TweenParms().Prop("position", endPos).Ease(bobEase).Loops(bobLoopNum, bobLoop).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}
		if(pulseSize)
		{
			// Returning here exits BeginAnims entirely, so the alpha tween, teleport countdown and
			// flip timer are not set up either.
			if(thisSprite == null) return;
			pulseTween = HOTween.To(thisSprite, pulseTime, new TweenParms().Prop("scale", pulseAmount).Ease(pulseEase).Loops(pulseLoopNum, pulseLoop).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}
		if(alpha)
		{
			if(thisSprite == null) return;
			thisSprite.color = new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, alphaMin);
			alphaTween = HOTween.To(thisSprite, alphaTime, new TweenParms().Prop("color", new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, alphaMax)).Loops(alphaLoopNum, alphaLoop).UpdateType(UpdateType.TimeScaleIndependentUpdate));
			
		}
		if(teleporter && !teleAlphaSafe)
		{
			// Teleporters that fade start with only 5–25% of the full wait, so the first jump
			// comes early. For example, teleFrequency 2 gives 0.1–0.5.
			teleFreqTemp = teleFrequency * Random.Range(0.05f, 0.25f);
		}
		else
		{
			teleFreqTemp = teleFrequency;
		}
		if(flipper) flipTimer = new CountdownTimer(flipWait, false);
	}
	
	private void Pulse(Vector3 scale)
	{
		thisSprite.scale = scale;
	}
	private void SetSpriteColor(float c)
	{
		thisSprite.color = new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, c);
	}
	private void Zapped()
	{
		if(!zapNoRot) transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 180f));
		thisSprite.color = new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, zapAlpha);
		zapTween = HOTween.To(thisSprite, zapLength, new TweenParms().Prop("color", new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, 0)).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		// The next zap is due after 10–100% of zapFrequency. Update subtracts 0.01 per frame, so
		// the wait is counted in frames. For example, 0.5 remaining lasts 50 frames.
		zapFreqTemp = zapFrequency * Random.Range(0.1f, 1);
	}
	
	private void Teleported()
	{
		if(teleList.Count > 0)
		{
			if(!teleAlphaSafe)
			{
				 teleportTween = HOTween.To(thisSprite, teleFrequency * 0.3f, new TweenParms().Prop("color", new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, 1)).UpdateType(UpdateType.TimeScaleIndependentUpdate));
			}
			
			if(teleRandom)
			{
				transform.localPosition = teleList[Random.Range(0, teleList.Count)];
			}
			else
			{
				transform.localPosition = teleList[telePos];
				// Sequential mode wraps after the last entry. With three positions it visits 0, 1,
				// 2, 0, and so on.
				if(telePos < teleList.Count -1) telePos++;
				else telePos = 0;
			}
		}
		// Fading teleporters wait 60–100% of teleFrequency before the next jump. Update starts the
		// fade-out once the countdown reaches 35% of teleFrequency, and the fade-in at the top of
		// this method restores full alpha after the jump.
		if(!teleAlphaSafe)
		{
			teleFreqTemp = teleFrequency * Random.Range(0.6f, 1);
		}
		else
		{
			teleFreqTemp = teleFrequency;
		}
	}
	
	
	
	
	private void FlipIt()
	{
		// Each flip turns the object 90 degrees further clockwise from its current angle, so
		// successive flips keep adding up.
		flipTween = HOTween.To(transform, flipDuration,
				new TweenParms().Prop("localEulerAngles", transform.localEulerAngles - new Vector3(0,0,90)).Ease(flipEase));
	}
	
	
	private void FixedUpdate()
	{
		if(rotate)
		{
			// Runs in FixedUpdate, so rotateSpeed is degrees per physics step, not per second.
			transform.Rotate(0, 0, rotateSpeed);
		}
	}
	
	private void Update()
	{
		if(zapper)
		{
			zapFreqTemp -= 0.01f;
			if(zapFreqTemp <= 0)
			{
				 Zapped();
			}
		}
		
		if(teleporter)
		{
			teleFreqTemp -= 0.01f;
			if(teleFreqTemp <= teleFrequency * 0.35f && !teleAlphaSafe)
			{
				 HOTween.To(thisSprite, teleFrequency * 0.3f, new TweenParms().Prop("color", new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, 0)).UpdateType(UpdateType.TimeScaleIndependentUpdate));
			}
			if(teleFreqTemp <= 0)
			{
				 Teleported();
			}
		}
		
		if(lookChar)
		{
			// The gap between -0.3 and +0.5 keeps the sprite from flipping back and forth while
			// the digger stands near it. This relies on digChar having been found in Start.
			if(transform.position.x <= digChar.transform.position.x - 0.3f)
			{
				thisSprite.FlipX = true;
			}
			else if(transform.position.x >= digChar.transform.position.x + 0.5f)
			{
				thisSprite.FlipX = false;
			}
		}
		
		if(flipTimer != null)
		{
			flipTimer.Update();
			if(flipTimer.HasElapsed())
			{
				FlipIt();
				// Making a fresh timer repeats the flip every flipWait.
				flipTimer = new CountdownTimer(flipWait, false);
			}
		}
	}
	
	public void StopAnims()
	{
		if(flipTween != null)
		{
			// Rewinding before Kill puts the animated property back to its starting value. For
			// example, a bobbing object returns to its original position.
			HOTween.Rewind(flipTween);
			HOTween.Kill(flipTween);
		}
		
		if(bobTween != null)
		{
			HOTween.Rewind(bobTween);
			HOTween.Kill(bobTween);
		}
		
		if(pulseTween != null)
		{
			HOTween.Rewind(pulseTween);
			HOTween.Kill(pulseTween);
		}
		
		if(alphaTween != null)
		{
			HOTween.Rewind(alphaTween);
			HOTween.Kill(alphaTween);
		}
		
		if(teleportTween != null)
		{
			HOTween.Rewind(teleportTween);
			HOTween.Kill(teleportTween);
		}
		
		if(zapTween != null)
		{
			HOTween.Rewind(zapTween);
			HOTween.Kill(zapTween);
		}
	}
}
