/*
 * Flips the sprite's alpha between 0 and 1 each time the timer elapses, resetting it after every
 * flip while keeping red, green and blue unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class Tk2dBlinker : MonoBehaviour
{
	public float blinkFrequency;

	private tk2dSprite sprite;
	private bool visible;
	private CountdownTimer timer;

	void Awake()
	{
		visible = true;
		sprite = GetComponent<tk2dSprite>();
		// blinkFrequency is passed by value once in Awake, so changing it later does not alter the
		// blink period.
		timer = new CountdownTimer(blinkFrequency, false);
	}
	
	void Update ()
	{
		if(timer!=null)
		{
			timer.Update();
			if(timer.HasElapsed())
			{
				Color c = sprite.color;
				if(visible)
				{
					sprite.color = new Color(c.r, c.g, c.b, 0f);	
				}
				else
				{
					sprite.color = new Color(c.r, c.g, c.b, 1f);		
				}

				visible = !visible;
				timer.Reset();
			}
		}
	}
}
