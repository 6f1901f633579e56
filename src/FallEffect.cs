/*
 * Makes a tile that has power drop through the empty cells below it. Execute shakes the tile for
 * FALL_WAIT_TIME while Update plays random rumble markers. ApplyFall then clones this tile object
 * as a moving body, empties the original cell, and calls StartFall on the clone to aim it at the
 * cell below. UpdatePos moves the body each frame. On arrival it damages occupants and the tile
 * beneath, then either keeps falling faster, breaks, or settles by copying its attributes into the
 * target cell and giving that cell a fresh FallEffect. Slam's fade callback returns the moving
 * object to its pool.
 */
using UnityEngine;
using System.Linq;
using Holoville.HOTween;
using PathologicalGames;

public class FallEffect : TileEffect
{
	/// <summary>
	/// Distance in world units under which the body counts as arrived and is snapped onto the
	/// target.
	/// </summary>
	private const float MOVE_TOLERANCE = 0.001f;

	/// <summary>
	/// Cell the falling body is heading for. It moves one cell south each time the body passes
	/// through an empty cell.
	/// </summary>
	public StrataTile targetTile;

	public static bool fallKill = false;

	private CountdownTimer timer = null;

	/// <summary>
	/// Counts the empty cells entered in a row. It scales the damage in StartFall and is zeroed
	/// when the body hits a tile that has power.
	/// </summary>
	private int dmgMultiplier;	// accumulative damage
	private int damage;
	/// <summary>
	/// True while UpdatePos is moving the body. On a clone, StartFall sets it before the clone's
	/// Start runs, so the clone skips Execute.
	/// </summary>
	private bool falling;
	private Digger digger;

	private float fallSpeed;	// falling tile's speed
	/// <summary>
	/// Blocks a second shake while one is pending. ApplyFall clears it when there is nothing empty
	/// below, so a later Execute can try again.
	/// </summary>
	private bool executed;

	/// <summary>
	/// Fraction of the wait time at which the next rumble check happens; it rises by 0.2 after each
	/// check.
	/// </summary>
	private float interval;
	private int rumbleCount;
	void Awake()
	{
		type = TileEffectType.FALL;
		fallSpeed = Constants.START_FALL_SPEED;
		rumbleCount = 0;
		fallKill = false;
	}

	void Start()
	{
        if (!falling)
        {
            Execute();
        }
	}

	void Update()
	{
		if (falling)
		{
			UpdatePos();
		}

		if (timer != null)
		{
            timer.Update();

            // A check runs once elapsed time passes interval times the duration, at most one per
            // frame. With a 1 s wait, checks fall at 0, 0.2, 0.4, 0.6 s and so on. Each check
            // plays a rumble on a coin flip, and from 0.6 on it always plays while fewer than two
            // have played. No more than four ever play.
            if (rumbleCount < 4 && timer.TimeElapsed() >= interval * timer.GetDuration())
            {
                int flag = UnityEngine.Random.Range(0, 2);

                if (flag > 0 || (interval >= 0.6f && rumbleCount < 2))
                {
                    Rumble();
                }

                interval += 0.2f;
            }

			if (timer.HasElapsed())
			{
				ApplyFall();
                // Dropping the timer makes ApplyFall run once per Execute.
                timer = null;
			}
		}
	}

	void UpdatePos()
	{
		Vector3 currPos = source.GetWorldPos();
		Vector3 targetPos = targetTile.GetWorldPos();
		// Keeps the body's own depth so only x and y move.
		targetPos.z = currPos.z;

		source._transform.position = Vector3.MoveTowards(currPos, targetPos, Time.deltaTime * fallSpeed);
		currPos = source._transform.position;

		if (Mathf.Abs(currPos.x - targetPos.x) <= MOVE_TOLERANCE 
		    && Mathf.Abs(currPos.y - targetPos.y) <= MOVE_TOLERANCE)
		{
            falling = false;
			
			// Snaps exactly onto the target so the small leftover distance does not build up over
			// repeated falls.
			source._transform.position = new Vector3(targetPos.x, targetPos.y, currPos.z);

            Singleton<GameManager>.Instance.SfxManager.Play("TileLand");
			// check top adjacent has free fall
			StrataTile top = source.GetAdjacentTile(TileDirection.TILE_NORTH);
			if (top != null)
			{
                top.ResolveFreeFall(null);
			}

            StrataTile next = targetTile.GetAdjacentTile(TileDirection.TILE_SOUTH);

            // The kill is recorded only when the landing damage is enough to use up the digger's
            // remaining, positive durability.
            if (targetTile.occupantList.Contains(digger.gameObject) && damage >= digger.Durability && digger.Durability > 0)
            {
                GAHelper.PushKilledEvent("Environment");
                AchievementManager.PostKillerProgress("Rock");
                digger.killed = true;
            }

            // Occupants of the target cell and its east and west neighbours are hit again on
            // landing, with the damage from the last StartFall.
            AttackOccupants();

			targetTile.RecoilOccupants(null, TileDirection.TILE_NONE, true);

            if (next != null)
            {
                // Fall attack: if next tile has power, apply damage on both tiles
                if (next.TilePower > 0)
                {
                    // Hitting a tile that has power costs the body the same damage and resets the
                    // multiplier.
                    source.ApplyDamage(damage, TileDirection.TILE_SOUTH);
                    dmgMultiplier = 0;
                }

				// destroy next tile if self is permanent
                if (next.TilePower > 0 && source.Permanent)
                {
                    // A permanent body destroys the tile below outright by dealing that tile's
                    // full power. Otherwise the tile below takes the computed damage, which is
                    // also applied when that tile is already empty.
                    next.ApplyDamage(next.TilePower, TileDirection.TILE_SOUTH);
                }
                else 
                {
                    next.ApplyDamage(damage, TileDirection.TILE_SOUTH);
                }
            }

            // If the body broke on the hit, nothing settles; Slam's callback removes it.
            if (source.TilePower == 0 && !source.Permanent)
            {
                Singleton<GameManager>.Instance.SfxManager.Play("BreakDirt");
                Slam();

                return;
            }

            // next tile has no impact, so drop even further
            if (next != null && next.TilePower == 0)
            {
                // gain fall speed
                fallSpeed += Constants.FALL_ACCELERATION;
                fallSpeed = fallSpeed > Constants.MAX_FALL_SPEED ? Constants.MAX_FALL_SPEED : fallSpeed;

                // reset target tile attributes
                targetTile.TilePower = 0;
                targetTile.Permanent = false;
                targetTile.ClearColor();
                targetTile.RefreshLights();

                targetTile = next;

                Singleton<GameManager>.Instance.SfxManager.Play("BreakDirt");
                StartFall();

                return;
            }

            // reset target tile attributes
            UpdateTargetAttributes(true);

			// clear lit tiles of the light source child object
			LightSource light = targetTile.gameObject.GetComponentInChildren<LightSource>();
			if (light != null)
			{
				light.ClearLitTiles();
			}

            // add handler to target tile
			Destroy(targetTile.Effect);
            // The landed cell gets a new FallEffect so it can fall again later; its old effect is
            // destroyed first because the Effect field holds a single reference.
            FallEffect fall = targetTile.gameObject.AddComponent<FallEffect>();
            targetTile.Effect = fall;

			// ToArray takes a snapshot of the children, because reparenting them while iterating
			// the transform would change the collection being walked.
			foreach (Transform child in transform.Cast<Transform>().ToArray())
			{
                child.parent = targetTile.transform;
			}

            targetTile.RefreshDeco();

            // shake propagate
            ShakePropagator.StartPropagate(targetTile, Constants.TILE_SHAKE_STRENGTH);

			// slam
			Slam();
		}
	}
	
	/// <summary>
	/// Spawns a pooled marker at the bottom centre of the target's sprite. The marker drifts up
	/// 0.575 units and up to 0.25 sideways with a random tilt of up to 25°, and fades over 1.75 s.
	/// The fade's callback also returns this object to the Handlers pool, so calling Slam ends the
	/// falling body.
	/// </summary>
	public void Slam()
	{
		tk2dSprite targetSprite = targetTile.GetComponent<tk2dSprite>();
		Vector3 min = targetSprite.GetComponent<Renderer>().bounds.min;
		Vector3 max = targetSprite.GetComponent<Renderer>().bounds.max;
		Vector3 slamPos = new Vector3((min.x + max.x) / 2f, min.y, transform.position.z);
		GameObject prefab = PoolManager.Pools["Markers"].prefabs["Slam"].gameObject;
		GameObject slamObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", prefab, slamPos, Quaternion.identity, null);
		Vector3 targetPos = new Vector3(Random.Range(-0.25f, 0.25f), 0.575f, -0.01f);
		Vector3 targetRot = new Vector3(0f, 0f, Random.Range(-25f, 25f));

        tk2dSprite sprite = slamObj.GetComponent<tk2dSprite>();
		sprite.color = Color.white;
		slamObj.transform.localEulerAngles = Vector3.zero;
		
		HOTween.To(slamObj.GetComponent<tk2dSprite>(), 1.75f, new TweenParms()
           .Prop("color", Color.clear)
           .OnComplete(()=>
			{
				Singleton<GameManager>.Instance.DestroyInstance("Markers", slamObj, 0f);
                Singleton<GameManager>.Instance.DestroyInstance("Handlers", this.gameObject, 0f);
	        }));

		HOTween.To(slamObj.transform, 0.625f, new TweenParms()
			 .Prop("localPosition", targetPos, true)
		     .Prop("localEulerAngles", targetRot)
		);
	}

    /// <summary>
    /// Like Slam, but placed at the top centre of the source sprite and tilted against its sideways
    /// drift: left drift tilts +25°, right drift −25°. It leaves this object alive and counts
    /// toward the four-rumble limit.
    /// </summary>
    public void Rumble()
    {
        tk2dSprite sprite = source.GetComponent<tk2dSprite>();
        Vector3 min = sprite.GetComponent<Renderer>().bounds.min;
        Vector3 max = sprite.GetComponent<Renderer>().bounds.max;
        Vector3 slamPos = new Vector3((min.x + max.x) / 2f, max.y, transform.position.z);
        GameObject prefab = PoolManager.Pools["Markers"].prefabs["Rumble"].gameObject;
        GameObject rumbleObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", prefab, slamPos, Quaternion.identity, null);

		float randX = Random.Range(-0.25f, 0.25f);
        Vector3 targetPos = new Vector3(randX, 0.575f, -0.01f);
        Vector3 targetRot = randX <= 0 ? new Vector3(0f, 0f, 25f) : new Vector3(0f, 0f, -25f);

        tk2dSprite obj = rumbleObj.GetComponent<tk2dSprite>();
        obj.color = Color.white;
        rumbleObj.transform.localEulerAngles = Vector3.zero;

        HOTween.To(rumbleObj.GetComponent<tk2dSprite>(), 1.75f, new TweenParms()
           .Prop("color", Color.clear)
           .OnComplete(()=>
            {
                Singleton<GameManager>.Instance.DestroyInstance("Markers", rumbleObj, 0f);
            }));

        HOTween.To(rumbleObj.transform, 1.25f, new TweenParms()
             .Prop("localPosition", targetPos, true)
             .Prop("localEulerAngles", targetRot)
        );

        rumbleCount++;
    }

	#region implemented abstract members of TileEffect

	public override void Execute ()
	{
        // Only a tile that has power and that CanFall accepts starts the wait; executed makes
        // repeat calls do nothing while it runs.
        if (!executed && source.TilePower > 0 && source.CanFall())
        {
            executed = true;
            interval = 0;
            timer = new CountdownTimer(Constants.FALL_WAIT_TIME, false);

            Singleton<GameManager>.Instance.SfxManager.Play("TileShake");
            StaticCoroutine.DoCoroutine(EffectsManager.FallEffectAnim(source, Constants.FALL_WAIT_TIME * 0.25f));
        }
    }

	#endregion

	private void UpdateTargetAttributes(bool changeSprite)
	{
		targetTile.TilePower = source.TilePower;
		targetTile.MaxTilePower = source.MaxTilePower;
		targetTile.Permanent = source.Permanent;

        // resetting the sprite source properties
        targetTile.SpriteRef.color = source.SpriteRef.color;
        // The sprite is only changed when changeSprite is true; colour and lights are refreshed
        // either way.
        if (changeSprite)
        {
            targetTile.SpriteRef.SetSprite(source.SpriteRef.GetCurrentSpriteDef().name);
        }

        // replace light seeds obj
        targetTile.RefreshLights();

        StrataTile.CopyColor(targetTile.SpriteRef, source);

    }

	private void ApplyFall()
	{
		// next tile
        if (source.TilePower > 0)
		{
			StrataTile next = source.GetAdjacentTile(TileDirection.TILE_SOUTH);

            if (next != null && next.TilePower == 0)
            {
                // The clone of this tile object becomes the moving body and starts at the tile's
                // current position.
                GameObject tempTile = Singleton<GameManager>.Instance.InstantiatePrefab("Handlers", gameObject, transform.position, Quaternion.identity, null);

                // reset source properties
                StrataTile.CopyColor(source.SpriteRef, tempTile.GetComponent<StrataTile>());
                // The original cell becomes empty and non-permanent, so tiles above it can fall
                // into it in turn.
                source.TilePower = 0;
                source.Permanent = false;
                source.ClearColor();

                // update target attributes of temporary tile
                FallEffect dropEffect = tempTile.GetComponent<FallEffect>();
                dropEffect.targetTile = next;
                dropEffect.fallSpeed = Constants.START_FALL_SPEED;
                // StartFall sets the clone's falling flag before the clone's own Start runs.
                dropEffect.StartFall();

                // remove children
                foreach (Transform child in transform)
                {
                    Destroy(child.gameObject);
                }

                // Only this component is removed; the tile object stays behind as an empty cell.
                Destroy(this);
            }
            else
            {
				// Nothing empty below to fall into, so a later Execute may shake the tile again.
				executed = false;
            }
		}
	}

	public void StartFall()
	{
		if (digger == null)
		{
			digger = Singleton<GameManager>.Instance.CurrentDigger;
		}

        if (targetTile.TilePower == 0)
        {
            // Only entering an empty cell raises the multiplier.
            dmgMultiplier++;
        }

        // damage = ceil(MaxTilePower × TILE_FALL_MULTIPLIER × dmgMultiplier). For instance, if the
        // first two factors made 2.5, one empty cell gives 3 and two give 5.
        damage = Mathf.CeilToInt(source.MaxTilePower * Constants.TILE_FALL_MULTIPLIER * dmgMultiplier);

        // The kill is recorded only when this damage is enough to use up the digger's remaining,
        // positive durability.
        if (targetTile.occupantList.Contains(digger.gameObject) && damage >= digger.Durability && digger.Durability > 0)
        {
            GAHelper.PushKilledEvent("Environment");
            AchievementManager.PostKillerProgress("Rock");
            digger.killed = true;
        }

		AttackOccupants();

		targetTile.RecoilOccupants(null, TileDirection.TILE_NONE, true);
		
		falling = true;
	}

	public void AttackOccupants()
	{
		// Hits the target cell and its east and west neighbours, passing the target's transform
		// and the monster occupancy constant to each call.
		targetTile.AttackOccupants(damage, targetTile._transform, Constants.MONSTER_TILE_OCCUPANCY);

        StrataTile right = targetTile.GetAdjacentTile(TileDirection.TILE_EAST);
        if (right)
        {
            right.AttackOccupants(damage, targetTile._transform, Constants.MONSTER_TILE_OCCUPANCY);
        }
        
        StrataTile left = targetTile.GetAdjacentTile(TileDirection.TILE_WEST);
        if (left)
        {
            left.AttackOccupants(damage, targetTile._transform, Constants.MONSTER_TILE_OCCUPANCY);
        }
	}
}
