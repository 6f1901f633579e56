/*
 * Blinks a sprite by switching its alpha between 0 and 1 every blinkFrequency seconds of real
 * time, so it keeps blinking while the time scale is 0. Enabling it restarts the blink from
 * visible.
 */
using UnityEngine;

public class UIBlinker : MonoBehaviour
{
	public float blinkFrequency;

	private UISprite sprite;
	private bool visible;
	private bool started;
	private float prevTime;

	void OnEnable()
	{
		visible = true;
		sprite = GetComponent<UISprite>();
		Color c = sprite.color;
		sprite.color = new Color(c.r, c.g, c.b, 1);
		prevTime = Time.realtimeSinceStartup;
		started = true;
	}

	void OnDisable()
	{
		started = false;
	}

	void Update()
	{
		if(started)
		{
			if(Time.realtimeSinceStartup - prevTime > blinkFrequency)
			{
				Color c = sprite.color;
				if(visible)
					sprite.color = new Color(c.r, c.g, c.b, 0);
				else
					sprite.color = new Color(c.r, c.g, c.b, 1);
				visible = !visible;
				prevTime = Time.realtimeSinceStartup;
			}
		}
	}
}
