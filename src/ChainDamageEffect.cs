/*
 * Once its tile's power has dropped to zero, this sends damage along a line of tiles, one cell per
 * timer tick, in a random or fixed direction. Execute makes the first step at once. Update makes
 * each later step when the shared timer elapses. The damage field is a budget that each tile's
 * pre-hit power uses up. With spawn set, a second timer later refills the source tile and restores
 * the budget.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChainDamageEffect : TileEffect
{
    /// <summary>
    /// Remaining damage budget. Each tile hit subtracts its power from before the hit, and Restore
    /// resets the budget to the value captured in Awake.
    /// </summary>
    public int damage = 25;
    /// <summary>
    /// When set, the component outlives the chain and refills the source tile spawnDuration seconds
    /// after activation, once nobody occupies it.
    /// </summary>
    public bool spawn = false;
    public float spawnDuration = 0;
    public TileDirection defaultDirection = TileDirection.TILE_EAST;
    /// <summary>
    /// When true, Execute picks a random direction and SetDirection is honoured. When false,
    /// defaultDirection is always used.
    /// </summary>
    public bool randomDefDir = true;

    [HideInInspector]
    public int spriteId;
    /// <summary>
    /// Paces the chain steps. Setting it to null when the chain ends stops Update from stepping
    /// further.
    /// </summary>
    private CountdownTimer timer = null;
    private CountdownTimer spawnTimer = null;
    /// <summary>
    /// Last cell the chain reached; ApplyDamage advances it one cell per step.
    /// </summary>
    private StrataTile tile = null;
    private int fullDamage;
    private bool activated;
    Digger digger;

    void Awake ()
	{
		type = TileEffectType.CHAIN_DAMAGE;
        // Awake runs after inspector values are applied, so this keeps the configured damage for
        // Restore.
        fullDamage = damage;
	}
	
    void Start()
    {
        // Without save data for this same scene, the sprite is taken from the tile now; otherwise
        // the existing spriteId value is kept.
        if (!GameManager.Instance.SaveUtil.HasSaveData() || !GameManager.Instance.SaveUtil.SameScene())
        {
            spriteId = source.SpriteRef.spriteId;
        }

        digger = GameManager.Instance.CurrentDigger;

        // A tile that is already empty at start either waits to respawn or drops the effect.
        if (source.TilePower == 0)
        {
            if (spawn)
            {
                spawnTimer = new CountdownTimer(spawnDuration, false);
            }
            else
            {
                Destroy(this);
            }
        }
    }

    void Update()
    {
        if (spawnTimer != null)
        {
            spawnTimer.Update();
            
            // The timer stays elapsed, so while the tile is occupied this check is retried every
            // frame until it is vacated.
            if (spawnTimer.HasElapsed() && !source.IsOccupied())
            {
                Restore();
            }
        }
        if (timer != null)
        {
            timer.Update();

            if (timer.HasElapsed())
            {
                ApplyDamage();
            }
        }
    }

	public override void Execute ()
    {
        // Runs once per emptying; activated blocks repeats until Restore clears it.
        if (!activated && source.TilePower <= 0)
        {
            activated = true;
            tile = source;

            if (randomDefDir)
            {
                // get candidate chain directions
                List<TileDirection> invalidDirs = new List<TileDirection>();
				// Candidates are every direction except TILE_NONE and the current sourceDirection.
				// So the direction given through SetDirection, or the one chosen on the previous
				// run, is never picked.
				foreach (string name in Enum.GetNames(typeof(TileDirection)))
				{
                    TileDirection currDir = (TileDirection)Enum.Parse(typeof(TileDirection), name);

                    if (sourceDirection != currDir && currDir != TileDirection.TILE_NONE)
                    {
                        invalidDirs.Add((TileDirection)Enum.Parse(typeof(TileDirection), name));
                    }
                }

                // set direction to random direction
				sourceDirection = invalidDirs[UnityEngine.Random.Range(0, invalidDirs.Count)];
            }
            else
            {
                sourceDirection = defaultDirection;
			}

            StaticCoroutine.DoCoroutine(EffectsManager.ChainDamageEffectAnim(tile));
            // Later steps come from Update each time this timer elapses; the first step below
            // happens immediately.
            timer = new CountdownTimer(Constants.CHAIN_DMG_WAIT_TIME, false);

            ApplyAttackDamage();
            ApplyDamage();

            if (spawn)
            {
                spawnTimer = new CountdownTimer(spawnDuration, false);
            }
        }
    }

    private void ApplyAttackDamage()
    {
        // Hits whatever stands in the cell the chain will damage next, before that cell's tile
        // takes the damage.
        StrataTile targetTile = tile.GetAdjacentTile(sourceDirection);

        if (targetTile != null)
        {
            // The kill is recorded only when this hit is enough to use up the digger's remaining,
            // positive durability.
            if (digger.CurrentTile == targetTile && damage >= digger.Durability && digger.Durability > 0)
            {
                GAHelper.PushKilledEvent("Environment");
                AchievementManager.PostKillerProgress("Explosion");
                digger.killed = true;
            }

            targetTile.AttackOccupants(damage, false);   // non-bypassing layers
        }
    }

    private void ApplyDamage()
    {
        // Advances one cell; stepping off the grid ends the chain, and without spawn the component
        // is removed.
        tile = tile.GetAdjacentTile(sourceDirection);

        if (tile == null)
        {
            timer = null;

            if (!spawn)
            {
                Destroy(this);
            }
            return;
        }

        StaticCoroutine.DoCoroutine(EffectsManager.ChainDamageEffectAnim(tile));
        int currPower = tile.TilePower;
        tile.ApplyDamage(damage, sourceDirection);

        // if tile is destroyed, check free fall above
        if (tile.TilePower == 0)
        {
            StrataTile adjacent = tile.GetAdjacentTile(TileDirection.TILE_NORTH);
            if (adjacent != null)
            {
                adjacent.ResolveFreeFall(null);
            }
        }
        
        // Worked example: damage 25 hits a tile of power 10, leaving 15; the next tile, with power
        // 20, brings it to -5, and the chain stops. A permanent tile ends the chain at once.
        if (tile.Permanent)
        {
            damage = 0;
        }
        else
        {
            damage -= currPower;
        }

        Singleton<GameManager>.Instance.CurrentDigger.ExposeVisibleTiles();

        if (damage <= 0)
        {
            timer = null;

            if (!spawn)
            {
                Destroy(this);
            }
        }
        else
        {
            // apply damage recursively
            ApplyAttackDamage();
            // Reset makes Update call ApplyDamage again after CHAIN_DMG_WAIT_TIME.
            timer.Reset();
        }
    }

    public override void SetDirection(TileDirection direction)
	{
		// With a fixed direction the call is ignored, since Execute overwrites sourceDirection
		// with defaultDirection.
		if (randomDefDir)
		{
        	sourceDirection = direction;
		}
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

            spawnTimer = null;
            // Clearing activated and restoring damage lets the next emptying run a full chain
            // again.
            activated = false;
            damage = fullDamage;
        }
    }
}
