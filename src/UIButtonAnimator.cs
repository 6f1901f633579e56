/*
 * Runs a frame animation on a button after Play is called, setting both the sprite and the normal
 * sprite to prefix plus the frame number, at fps frames per real second.
 */
using UnityEngine;

public class UIButtonAnimator : MonoBehaviour 
{
	public float fps;
	public int frames;
	public string prefix;
	public bool loop;
	public int startCount;
	private float prevTime;
	private UISprite sprite;
	private UIButton button;
	private int count;
	private bool animate;
	
	void Awake()
	{
		sprite = GetComponent<UISprite>();
		button = GetComponent<UIButton>();
	}
	
	void Update () {
		if(Time.realtimeSinceStartup - prevTime >= (1.0f / fps) && animate)
		{
			sprite.spriteName = prefix + count;
			button.normalSprite =  prefix + count;
			prevTime = Time.realtimeSinceStartup;
			count++;
			// Frames run from startCount through frames inclusive: with startCount 1 and frames 4,
			// the names end in 1 to 4 before the animation loops or stops.
			if(count > frames)
			{
				if(loop)
					count = startCount;
				else
					animate = false;
			}
		}
	}
	
	public void Play()
	{
		prevTime = Time.realtimeSinceStartup;
		count = startCount;
		animate = true;
	}
	
	public void Stop()
	{
		animate = false;
	}
}
