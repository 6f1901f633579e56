/*
 * Makes a tile that has another tile above it shake and crumble, then destroy itself after
 * duration seconds, or half that when sourceDirection is south. One timer serves both phases:
 * spawnMode decides whether its expiry destroys the tile or, when spawn is set, refills it after
 * spawnDuration. Update drives the crumble markers and the expiry, while DestroyTile and Restore
 * switch between the phases.
 */
using UnityEngine;
using Holoville.HOTween;
using PathologicalGames;

public class WeakEffect : TileEffect
{
	public float duration;
	public bool spawn = false;
    public float spawnDuration = 0;

    [HideInInspector]
    public int spriteId;

	private CountdownTimer timer;
	/// <summary>
	/// True while the timer counts toward a refill instead of toward destruction.
	/// </summary>
	private bool spawnMode = false;
	private bool executed;
	private Tweener shakeTweener;
	private Vector3 startPos;

	private float interval;
	private int crumbleCount;
	
	// Use this for initialization
	void Awake ()
	{
		type = TileEffectType.WEAK;
		crumbleCount = 0;
		interval = 0f;
	}
	
	void Start()
	{
        if (!GameManager.Instance.SaveUtil.HasSaveData() || !GameManager.Instance.SaveUtil.SameScene())
        {
            spriteId = source.SpriteRef.spriteId;
        }

        // Remembered so the shake offset can be undone before the tile is destroyed.
        startPos = source._transform.position;

        if (source.TilePower == 0)
        {
            if (spawn)
            {
                executed = true;
                spawnMode = true;
                // A tile that is already empty goes straight to the respawn wait, and a count of 4
                // suppresses crumble markers.
                crumbleCount = 4;
                timer = new CountdownTimer(spawnDuration, false);
            }
            else
            {
                Destroy(this);
            }
        }
	}

	void Update()
	{
		if (executed)
		{
			timer.Update();

            // Same check schedule as FallEffect's rumbles: every 0.2 of the duration, on a coin
            // flip, forced from 0.6 while fewer than two have played, and at most four in all.
            if (crumbleCount < 4 && timer.TimeElapsed() >= interval * timer.GetDuration())
            {
                int flag = UnityEngine.Random.Range(0, 2);
                
                if (flag > 0 || (interval >= 0.6f && crumbleCount < 2))
                {
                    Crumble();
                }

                interval += 0.2f;
            }

			// Once elapsed, the timer stays elapsed, so if Restore declines because the tile is
			// occupied, it is retried every frame.
			if (timer.HasElapsed())
			{
				if (spawnMode)
				{
					Restore();
				}
				else
				{
					HOTween.Kill(source._transform);
					source._transform.position = startPos;
                	DestroyTile();
				}
			}
		}
	}

	#region implemented abstract members of TileEffect

	public override void Execute ()
	{
		// While waiting to respawn, a new trigger restarts the spawn wait from zero.
		if (spawnMode && source.TilePower == 0)
		{
			timer = new CountdownTimer(spawnDuration, false);
			
			return;
			
		}

		if (!executed)
		{
            // Weakens only when a tile lies to the north; otherwise executed stays false and a
            // later call can try again.
            StrataTile top = source.GetAdjacentTile(TileDirection.TILE_NORTH);
            if (top != null)
            {
                executed = true;
                if (sourceDirection == TileDirection.TILE_SOUTH)
                {
                    // Example: a duration of 2 s becomes 1 s.
                    timer = new CountdownTimer(duration / 2, false);
                }
                else
                {
                    timer = new CountdownTimer(duration, false);
                }
            	
				HOTween.Kill(source._transform);

				// The shake runs 3 s longer than the timer; Update kills it and resets the
				// position when the timer runs out.
				HOTween.Shake(source._transform, timer.GetDuration() + 3f,
                    new TweenParms().Prop("position", new Vector3(0.05f, 0.05f, 0f), true).Ease(EaseType.Linear),
                    0.2f, 0.06f);
            }
		}
		
	}

	#endregion

	void DestroyTile()
	{
		// Deals exactly the remaining power so the tile ends up empty.
		source.ApplyDamage(source.TilePower, TileDirection.TILE_NONE);
		source.RefreshLights();

        StrataTile adjacent = source.GetAdjacentTile(TileDirection.TILE_NORTH);
        if (adjacent != null)
        {
            adjacent.ResolveFreeFall(null);
        }

		if (spawn)
		{
			spawnMode = true;

			if (!source.IsOccupied())
			{
				// When the tile is occupied, no new timer starts; the old, elapsed one makes
				// Update call Restore every frame until the tile is free.
				timer = new CountdownTimer(spawnDuration, false);
			}
		}
		else
		{
			Destroy(this);
		}
	}

    /// <summary>
    /// Places a marker at the sprite's horizontal centre and at this object's height. The marker
    /// slides down 0.575 units and up to 0.15 sideways while fading over 1.75 s, then returns to
    /// its pool.
    /// </summary>
    public void Crumble()
    {
		tk2dSprite sprite = source.GetComponent<tk2dSprite>();
        Vector3 min = sprite.GetComponent<Renderer>().bounds.min;
        Vector3 max = sprite.GetComponent<Renderer>().bounds.max;
        Vector3 slamPos = new Vector3((min.x + max.x) / 2f, transform.position.y, transform.position.z);
        GameObject prefab = PoolManager.Pools["Markers"].prefabs["Crumble"].gameObject;
        GameObject crumbleObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", prefab, slamPos, Quaternion.identity, null);
        float randX = Random.Range(-0.15f, 0.15f);
        Vector3 targetPos = new Vector3(randX, -0.575f, -0.01f);

        tk2dSprite obj = crumbleObj.GetComponent<tk2dSprite>();
        obj.color = Color.white;
        crumbleObj.transform.localEulerAngles = Vector3.zero;

        HOTween.To(crumbleObj.GetComponent<tk2dSprite>(), 1.75f, new TweenParms()
           .Prop("color", Color.clear)
           .OnComplete(()=>
            {
                Singleton<GameManager>.Instance.DestroyInstance("Markers", crumbleObj, 0f);
            }));

        HOTween.To(crumbleObj.transform, 1.25f, new TweenParms()
             .Prop("localPosition", targetPos, true)
        );

        crumbleCount++;
    }

	private void Restore()
	{
		if (!source.IsOccupied())
		{
            GameManager.Instance.SfxManager.Play("Respawn");

            source.TilePower = source.MaxTilePower;
            source.SpriteRef.SetSprite(spriteId);
            source.RestoreDecorations();

			source.RefreshLights();

			// Resets both phases and the crumble schedule so the refilled tile can weaken again.
			spawnMode = false;
			executed = false;
            interval = 0f;
            crumbleCount = 0;
		}
	}
}
