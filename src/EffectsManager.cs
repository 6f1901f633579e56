/*
 * Static helpers that play the game's visual and sound effects: they spawn effect objects through
 * GameManager.InstantiatePrefab and return them with DestroyInstance, using the "UI", "Markers"
 * and "Creatures" pools. They also drive HOTween move and shake tweens and play sounds through the
 * SfxManager. Most methods are coroutines that only take effect when run, for example through
 * StaticCoroutine.DoCoroutine, as TileShake and TrapSpike do. The only shared state is
 * attackCount, which HealthBar uses to keep one lifebar per target alive across overlapping hits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using Holoville.HOTween;

public class EffectsManager : MonoBehaviour 
{
	/// <summary>
	/// Counts the HealthBar calls still waiting out their four-second display, keyed by the
	/// target's instance id. It is created on the first HealthBar call and is null until then.
	/// </summary>
	public static Dictionary<int, int> attackCount;

	/// <summary>
	/// Starts a HOTween tween that moves the target's world position to dest over time seconds, and
	/// returns at once without waiting for it.
	/// </summary>
	public static void MotionTween(GameObject target, Vector3 dest, float time)
	{
                HOTween.To(target.transform, time, new TweenParms().Prop("position", dest));
	}

	/// <summary>
	/// Shows or refreshes a lifebar child on the target and removes it four seconds after the last
	/// of any overlapping calls. Each call increments the target's count and decrements it after
	/// its wait, and the bar goes back to the pool only when the count reaches zero. For example,
	/// hits at 0s and 2s keep the bar up until 6s.
	/// </summary>
	public static IEnumerator HealthBar(GameObject target, int max, int hp, bool monster)
	{
		if (attackCount == null)
			attackCount = new Dictionary<int, int>();

		if (attackCount.ContainsKey(target.GetInstanceID()))
		{
			attackCount[target.GetInstanceID()]++;
		}
		else
		{
			attackCount.Add(target.GetInstanceID(),1);
		}

		string prefabName = "DiggerLifebar";
		if (monster)
		{
			prefabName = "MonsterLifebar";
		}

		GameObject healthBar;

		// The bar is found by the child name set below, so a repeat call reuses the existing bar
		// instead of spawning another.
		if (target.transform.FindChild("HealthBar") == null)
		{
			healthBar = Singleton<GameManager>.Instance.InstantiatePrefab(
				"UI",
				(GameObject)Resources.Load("Prefabs/Markers/"+prefabName),
				target.transform.position,
				Quaternion.identity);
			healthBar.name = "HealthBar";
            healthBar.transform.parent = target.transform;
			// The offset is applied after parenting, moving the bar up and to the left of the
			// target in world units.
			healthBar.transform.position += new Vector3(-0.25f,0.35f,0f);
		}
		else
		{
			healthBar = target.transform.FindChild("HealthBar").gameObject;
		}
		
		tk2dUIProgressBar bar = healthBar.GetComponent<tk2dUIProgressBar>();		
		// Fill fraction, e.g. hp 30 of max 120 gives 0.25. The float casts matter, because integer
		// division would give 0.
		bar.Value = (float)hp / (float)max;

		yield return new WaitForSeconds(4f);

		// The target may have been destroyed during the wait, and Unity's overloaded null check
		// then skips the cleanup.
		if (target!=null)
		{
			attackCount[target.GetInstanceID()]--;

			if (attackCount[target.GetInstanceID()] ==0)
			{
				// The bar is unparented before it returns to the pool, so it does not stay
				// attached to the target.
				healthBar.transform.parent = null;
				Singleton<GameManager>.Instance.DestroyInstance(
					"UI",
					healthBar
					);
			}
		}

	}

	public static IEnumerator BloodSpurtSmall(GameObject target)
	{
		yield return null;
	}

	public static void BloodSpurtInstant(GameObject target)
	{
		Singleton<GameManager>.Instance.SfxManager.Play("DigFlesh");
	}

	/* Enemy Death Effect */
	public static IEnumerator EnemyDeath(GameObject go)
	{	
		// The death effect prefab is taken from the Markers pool rather than loaded from
		// Resources.
		GameObject effectPrefab = PoolManager.Pools["Markers"].prefabs["MonstDeathObj"].gameObject;		
		GameObject deathAnim = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", effectPrefab, go.transform.position, Quaternion.identity);
		
		tk2dSpriteAnimator anim = deathAnim.GetComponent<tk2dSpriteAnimator>();
		anim.Play();
		
		deathAnim.GetComponent<tk2dSpriteAnimator>().Play();
		

		// The creature returns to its pool at once, and the effect plays on at the creature's
		// former position.
		Singleton<GameManager>.Instance.DestroyInstance("Creatures", go);
		// Waits for one run of the current clip, its frame count divided by its frames per second,
		// e.g. 12 frames at 24 fps is half a second.
		yield return new WaitForSeconds(
			anim.CurrentClip.frames.Length/ 
			anim.CurrentClip.fps);
		
		anim.Stop();
		Singleton<GameManager>.Instance.DestroyInstance("Markers", deathAnim);
	}

	/* Enemy Attack Effects */
	public static IEnumerator OuchTwitch(GameObject go)
	{
		// Pauses the digger for the length of the shake and resumes it afterwards. Both calls
		// expect a Digger component on go.
		go.GetComponent<Digger>().Pause();
		float shakeTime = .1f;
		// Relative shake of 0.05 units along x, lasting the same 0.1 seconds the coroutine then
		// waits.
		HOTween.Shake(go.transform, shakeTime, new TweenParms().Prop("position", new Vector3(0.05f ,  0.0f, 0.0f), true), .1f, .12f);
		yield return new WaitForSeconds(shakeTime);
		go.GetComponent<Digger>().Resume();
	}


	/// <summary>
	/// Shakes the tile three times with growing amplitude, starting each shake after the previous
	/// one's duration. The last shake runs 2.25 times as long and is not waited for, so the
	/// coroutine ends while it still plays.
	/// </summary>
	public static IEnumerator FallEffectAnim(StrataTile target, float duration)
	{		
		HOTween.Shake(target.transform, duration, new TweenParms().Prop("position", new Vector3(0.0f ,  0.025f, 0.0f), true), .1f, .12f);
		yield return new WaitForSeconds(duration);
		
		HOTween.Shake(target.transform, duration, new TweenParms().Prop("position", new Vector3(0.02f ,  0.035f, 0.0f), true), .1f, .12f);
		yield return new WaitForSeconds(duration);

		HOTween.Shake(target.transform, duration*2.25f, new TweenParms().Prop("position", new Vector3(0.03f ,  0.045f, 0.0f), true), .1f, .12f);
	}

	public static IEnumerator ChainDamageEffectAnim(StrataTile target)
	{
		// Starts the current digger's camera animation before the effects spawn.
		Singleton<GameManager>.Instance.CurrentDigger.CamHandler.AnimateView();
		// Moved 0.1 toward the camera on z so the effect draws in front of the tile.
		Vector3 partPos = target.transform.position + new Vector3(0f, 0f, -.1f);
		GameObject effectPrefab = PoolManager.Pools["Markers"].prefabs["ChainDamagePart"].gameObject;		
		GameObject part = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", effectPrefab, partPos, Quaternion.Euler(0f, 0f, 0f));
		// The chain particle goes back to the pool after 0.2 seconds, while the optional puff
		// below stays for 5.
		Singleton<GameManager>.Instance.DestroyInstance("Markers", part, 0.2f);
				
		// The dirt puff appears only while the tile's power is above zero.
		if (target.TilePower > 0)
		{
			//Puff
			effectPrefab = PoolManager.Pools["Markers"].prefabs["TileDirtBigPuff"].gameObject;		
			GameObject part2 = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", effectPrefab, partPos, Quaternion.Euler(0f, 0f, 0f));
			Singleton<GameManager>.Instance.DestroyInstance("Markers", part2, 5f);			
		}

		Singleton<GameManager>.Instance.SfxManager.Play("Explosion1");

		// The zero-second wait gives the method an iterator body, so it finishes on the next
		// frame.
		yield return new WaitForSeconds(0f);
	}

	public static IEnumerator ShockWaveEffectAnim(StrataTile target, TileDirection dir)
	{
		Singleton<GameManager>.Instance.CurrentDigger.CamHandler.AnimateView();
		Vector3 partPos = target.transform.position + new Vector3(0f, 0f, -.1f);
		
		// The Euler angles aim the shock wave along dir; any other direction leaves it unrotated.
		Vector3 partRot = new Vector3(0f, 0f, 0f);			
		if (dir == TileDirection.TILE_EAST)
			partRot = new Vector3(0f, -90f, -90f);
		else if (dir == TileDirection.TILE_WEST)
			partRot = new Vector3(0f, 90f, 90f);
		else if (dir == TileDirection.TILE_NORTH)
			partRot = new Vector3(90f, 0f, 0f);
		else if (dir == TileDirection.TILE_SOUTH)
			partRot = new Vector3(-90f, 180f, 0f);
			
		GameObject effectPrefab = PoolManager.Pools["Markers"].prefabs["ShockWavePart"].gameObject;
		GameObject part = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", effectPrefab, partPos, Quaternion.Euler(partRot));
		Singleton<GameManager>.Instance.DestroyInstance("Markers", part, 2f);
		
		if (target.TilePower > 0)
		{
			//Puff
			effectPrefab = PoolManager.Pools["Markers"].prefabs["TileDirtBigPuff"].gameObject;		
			GameObject part2 = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", effectPrefab, partPos, Quaternion.Euler(0f, 0f, 0f));
			Singleton<GameManager>.Instance.DestroyInstance("Markers", part2, 5f);			
		}
			
		Singleton<GameManager>.Instance.SfxManager.Play("Explosion1");

		yield return new WaitForSeconds(0f);
	}

	/// <summary>
	/// Shakes target along the axis on which origin touches it, after a 0.2 second delay. It then
	/// starts TileDestroy if digPow would bring TilePower to zero or below, e.g. power 3 and digPow
	/// 3.
	/// </summary>
	public static IEnumerator TileShake(StrataTile target, StrataTile origin, int digPow)
	{		
		// Outside DigState there is no shake.
		if (!(Singleton<GameManager>.Instance.CurrentDigger.CurrentState is DigState))
		{
            yield break;
		}

		float shakeX = 0f;
		float shakeY = 0f;
		float shakeAmount = 0.1f;

		// A north or south neighbour shakes the tile on y, an east or west one on x. Any other
		// CheckAdjacency result leaves both offsets at 0, so the shake does not move the tile.
		if (target.CheckAdjacency(origin) == TileDirection.TILE_NORTH || target.CheckAdjacency(origin) == TileDirection.TILE_SOUTH)
		{
			shakeY += shakeAmount;
		}
		else if (target.CheckAdjacency(origin) == TileDirection.TILE_EAST || target.CheckAdjacency(origin) == TileDirection.TILE_WEST)
		{
			shakeX += shakeAmount;
		}
		
		yield return new WaitForSeconds(0.2f);		

		HOTween.Shake(
            target.transform, 0.15f, 
            new TweenParms().Prop("position", 
            new Vector3(shakeX, shakeY, 0.0f), true), 
            0.1f, 0.12f);

		// Only the destruction effect starts here; this method does not change TilePower.
		if (target.TilePower - digPow <= 0)
			StaticCoroutine.DoCoroutine(TileDestroy(target));

	}

	/// <summary>
	/// Adds a Cracks child sprite on the first call, then picks a crack stage from hp/max: stage 3
	/// at or below 0.25, stage 2 at or below 0.60, stage 1 at or below 0.90. For example, hp 50 of
	/// 100 is 0.5 and shows stage 2. Above 0.90 the sprite keeps its current stage.
	/// </summary>
	public static void AddCracks(Transform tile, int max, int hp)
	{
		float val = (float)hp/(float)max;

		if (tile.FindChild("Cracks") == null)
		{
			GameObject prefab = PoolManager.Pools["Markers"].prefabs["Cracks"].gameObject;
			GameObject newCracks = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", 
				                                                           prefab,
				                                                           tile.position,
				                                                           Quaternion.Euler(0f, 0f, 0f));
			newCracks.transform.parent = tile;
			// Moved 0.001 toward the camera so the cracks draw over the tile.
			newCracks.transform.position += new Vector3(0f,0f,-0.001f);
			newCracks.GetComponent<tk2dSprite>().SetSprite("damage_cracks/0");

		}

		GameObject cracks = tile.FindChild("Cracks").gameObject;
		tk2dSprite sprite = cracks.GetComponent<tk2dSprite>(); 

		if (val <= .25f)
		{			
			sprite.SetSprite("damage_cracks/3");
		}
		else if (val <= .60f)
		{
			sprite.SetSprite("damage_cracks/2");
		}
		else if (val <= .90f)
		{
			sprite.SetSprite("damage_cracks/1");
		}
	}

	public static IEnumerator DigPuff(Vector3 diggerPos, StrataTile tile, GameObject particlPrefab)
	{		
		// Skips the puff unless the current digger is in DigState.
		if (!(Singleton<GameManager>.Instance.CurrentDigger.CurrentState is DigState))
		{
			yield break;	
		}

		Vector3 tilePos = tile._transform.position;
		// Takes the midpoint, then averages x and y with the tile again, which puts the puff three
		// quarters of the way to the tile: digger x 0 and tile x 4 give 2, then 3.
		Vector3 partPos = (diggerPos / 2f) + (tilePos / 2f);
		
		partPos.x = partPos.x / 2f + tilePos.x / 2f;	
		partPos.y = partPos.y / 2f + tilePos.y / 2f;	
				
		// z comes from the tile's front face minus 0.1, replacing the averaged z.
		partPos.z = tile.GetFront().z - .1f;	
		
		float partRotZ = 0f;
		
		// Any horizontal offset turns the particle 90 degrees about z; a purely vertical dig keeps
		// 0.
		if (diggerPos.x > tilePos.x || diggerPos.x < tilePos.x)
		{
			partRotZ += 90f;
		}
		
		yield return new WaitForSeconds(.1f);
		
		GameObject part = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", particlPrefab, partPos, Quaternion.Euler(0f, 0f, partRotZ));
		Singleton<GameManager>.Instance.DestroyInstance("Markers", part, 1f);

	}

	
	/// <summary>
	/// Spawns a dirt puff 0.5 in front of the tile and plays the break sound. It does not remove
	/// the tile.
	/// </summary>
	public static IEnumerator TileDestroy(StrataTile thisTile)	
	{		
		Vector3 partPos = thisTile.transform.position - new Vector3(0f,0f,.5f);
		
		yield return new WaitForSeconds(.02f);

		GameObject smokePrefab = PoolManager.Pools["Markers"].prefabs["TileDirtBigPuff"].gameObject;		
		GameObject smokePart = Singleton<GameManager>.Instance.InstantiatePrefab(
			"Markers", 
			smokePrefab,
			partPos,
			Quaternion.Euler(0f, 0f, 0f));

		Singleton<GameManager>.Instance.SfxManager.Play("BreakDirt");
		
		yield return new WaitForSeconds(.035f);		
		// The puff goes back to the pool 10 seconds later.
		Singleton<GameManager>.Instance.DestroyInstance("Markers", smokePart, 10f);

		yield return new WaitForSeconds(0f);
	}
	
	
	public static IEnumerator ScreenShake(int amount)
	{		
		yield return new WaitForSeconds(0f);
	}

	public static IEnumerator TrapBomb(GameObject go, int range = 0)
	{
		// Shrinks the trap to zero scale over 0.1 seconds while the explosion spawns at its
		// position with z fixed at -1.5.
		HOTween.To(go.transform,0.1f,new TweenParms().Prop("localScale", Vector3.zero));		
		Vector3 partPos = go.transform.position;
		partPos.z = -1.5f;	
		GameObject explosionPrefab = PoolManager.Pools["Markers"].prefabs["TrapExplosion"].gameObject;		
		Singleton<GameManager>.Instance.InstantiatePrefab("Markers", explosionPrefab, partPos, Quaternion.identity);		
		yield return new WaitForSeconds(0f);
	}

	public static IEnumerator TrapSpike(GameObject trap, GameObject targ, bool gravity)
	{		
		int bloodSize = 0;
		if (gravity)
			bloodSize++;
		yield return new WaitForSeconds(.2f);
		
		yield return new WaitForSeconds(0f);
		
		// BloodSpurtSmall is started through StaticCoroutine after the 0.2 second wait, so it runs
		// on its own.
		StaticCoroutine.DoCoroutine(BloodSpurtSmall(targ));
	}
}
