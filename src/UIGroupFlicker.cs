/*
 * Makes every animator in the group animate together at random real-time intervals between
 * minCooldown and maxCooldown, with -1 meaning no flicker is pending.
 */
using UnityEngine;

public class UIGroupFlicker : MonoBehaviour 
{
	const float FLICKER_PERIOD = 0.1f;
	public UIAlphaAnimator[] animators;
	public float minCooldown = 0.5f;
	public float maxCooldown = 4.0f;

	private float cooldownTime = -1;

	// Use this for initialization
	void Awake () 
	{
		cooldownTime = Time.realtimeSinceStartup 
			+ Random.Range(minCooldown, maxCooldown);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// StartFlicker schedules the next flicker, so this repeats; calling it directly also
		// pushes the next one back.
		if(cooldownTime != -1 
		   && Time.realtimeSinceStartup > cooldownTime)
		{
			cooldownTime = -1;
			StartFlicker();

		}
	}

	public void StartFlicker()
	{
	
		foreach(UIAlphaAnimator animator in animators)
		{
			animator.Animate();
		}

		cooldownTime = Time.realtimeSinceStartup 
				+ Random.Range(minCooldown, maxCooldown);
	}
}
