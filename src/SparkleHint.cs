using System;
using UnityEngine;
using System.Collections.Generic;

using PathologicalGames;
using Holoville.HOTween;

/// <summary>
/// A Hint component that produces sparkles above a tile within a configurable random distance.
/// </summary>
public class SparkleHint : TileHint 
{
	/// <summary> Names of animation clips to be used for sparkle animations.  
	/// Chosen randomly from provided tk2d animations. </summary>
	public List<String> anims;
	
	/// <summary> The interval between each sparkle spawn. </summary>
	private CountdownTimer timer;

    /// <summary>
    /// Actual sparkle gameobject and a timer for when to kill it.
    /// </summary>
    private Dictionary<GameObject, CountdownTimer> objectList;
	
	/// <summary> 
	/// The range of scale used to generate a random size. 
	/// Can also function as a range of Z-heights if scaling isn't wanted.</summary>
	public float minScale = 1.5f;
	/// <summary>
	/// Random.Range(float, float) includes both ends, so sizes fall between minScale and maxScale.
	/// </summary>
	public float maxScale = 4f;
	
	/// <summary>
	/// The cooldown range used for the timer.  Does not actually destroy
	/// each sparkle, but restarts timer when destroyed by animation.
	/// </summary>
	public float minHintCooldown = 3.0f;
	public float maxHintCooldown = 4.0f;
	
	/// <summary>
	/// The distance from the center at which to stop generating
	/// </summary>
	public float hintRange = 0.25f;
	
	/// <summary>
	/// Cleanup initialization.
	/// </summary>
	void Awake()
	{
	    objectList = new Dictionary<GameObject, CountdownTimer>();
        // The first sparkle waits a random 3 to 4 seconds by default.
        timer = new CountdownTimer(UnityEngine.Random.Range(minHintCooldown, maxHintCooldown));        
    }
	
	/// <summary>
	/// Check if the timer is done for this instance.
	/// </summary>
	void Update()
	{
        // Check remaining sparkle lifespans
	    if (objectList!= null && objectList.Count > 0)
	    {
            // Entries are collected first and removed afterwards, because removing from the
            // dictionary while iterating over it would throw.
            List<GameObject> sparkleDestroyQueue = new List<GameObject>();
            foreach (KeyValuePair<GameObject,CountdownTimer> pair in objectList)
            {
                pair.Value.Update();
                if (pair.Value.HasElapsed())
                {                    
                    sparkleDestroyQueue.Add(pair.Key);
                }
            }

            foreach (GameObject sparkle in sparkleDestroyQueue)
            {
                objectList.Remove(sparkle);
                Singleton<GameManager>.Instance.DestroyInstance(Constants.POOL_MARKERS, sparkle);
            }
        }

        // Check sparkle spawn timer

		if(timer != null && anims != null && anims.Count > 0)
		{
			timer.Update();
			if(timer.HasElapsed())
			{
                // Generate a random position in the radius of the circle
				float xPos = transform.position.x + UnityEngine.Random.Range(-hintRange, hintRange);
				// This samples a square of half-width hintRange, not a circle.
				float yPos = transform.position.y + UnityEngine.Random.Range(-hintRange, hintRange);
				Vector3 currPos = new Vector3(xPos, yPos, Constants.Z_OFFSET_HINT);

                // Looks up the pool by the literal "Markers", while removals use
                // Constants.POOL_MARKERS; both must name the same pool.
                GameObject sparkleObject = PoolManager.Pools["Markers"].prefabs[Constants.HINT_SPARKLE_PREFAB].gameObject;

				GameObject sparkle = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", sparkleObject, currPos, Quaternion.identity);				
				// pick a random value in that scale range to set sparkle size
				float s = UnityEngine.Random.Range(minScale, maxScale);
				// Scale is set on the tk2d sprite, not on the transform.
				sparkle.GetComponent<tk2dSprite>().scale = new Vector3(s, s, 1f);
				
				// pick a random animation and play it
				tk2dSpriteAnimator spriteAnimator = sparkle.GetComponent<tk2dSpriteAnimator>();
				// The int overload of Random.Range excludes the upper bound, so any index from 0
				// to Count-1 can be picked.
				spriteAnimator.Play(anims[UnityEngine.Random.Range(0, anims.Count)]);

                // Assign an extra timer for the sparkle
                objectList.Add(sparkle, new CountdownTimer(((float)spriteAnimator.CurrentClip.frames.Length/spriteAnimator.CurrentClip.fps)*Constants.SPARKLE_LIFESPAN_COEF));
				
				// restart the timer with a new random cooldown
				timer.Reset(UnityEngine.Random.Range(minHintCooldown, maxHintCooldown));
			}
		}
	}

    public override void DestroyHint()
    {
        if (objectList != null && objectList.Count > 0)
	    {            
            foreach (KeyValuePair<GameObject,CountdownTimer> pair in objectList)
            {
                // Returns every live sparkle to the pool before the component goes away.
                Singleton<GameManager>.Instance.DestroyInstance(Constants.POOL_MARKERS, pair.Key);
            }
            objectList.Clear();
        }

        // Removes only this component; the GameObject it is on stays.
        Destroy(this);
    }
}
