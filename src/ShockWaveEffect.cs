/*
 * Once its tile is emptied, this sends damage in sourceDirection one cell every 0.04 s. Each
 * tile's pre-hit power is taken from the budget, and there is no respawn. Execute makes the first
 * step at once, and Update repeats ApplyDamage while the timer exists. The component removes
 * itself when the budget runs out or the grid ends.
 */
using UnityEngine;
using System;

public class ShockWaveEffect : TileEffect
{
    public int damage = 25;

    private CountdownTimer timer = null;
    private StrataTile tile = null;
    Digger digger;
    private bool activated;

    void Awake ()
	{
		type = TileEffectType.SHOCKWAVE;
	}
	
    void Start()
    {
        digger = Singleton<GameManager>.Instance.CurrentDigger;

        // A tile that is already empty at start never carries a shockwave.
        if (source.TilePower == 0)
        {
            Destroy(this);
        }
    }

    void Update()
    {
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
        // Runs once: activated blocks every later call.
        if (!activated && source.TilePower <= 0)
        {
            activated = true;
            tile = source;

            timer = new CountdownTimer(0.04f, false);
            
            ApplyAttackDamage();
            ApplyDamage();
        }
    }

    private void ApplyAttackDamage()
    {
        // Occupants are only hit when the next cell is already empty; a tile there shields them.
        StrataTile targetTile = tile.GetAdjacentTile(sourceDirection);

        if (targetTile != null)
        {
            if (targetTile.TilePower == 0)
            {
                // The kill is recorded only when this hit is enough to use up the digger's
                // remaining, positive durability.
                if (digger.CurrentTile == targetTile && damage >= digger.Durability && digger.Durability > 0)
                {
                    GAHelper.PushKilledEvent("Environment");
                    AchievementManager.PostKillerProgress("Explosion");
                    digger.killed = true;
                }

                targetTile.AttackOccupants(damage, false);   // non-bypassing layers
            }
        }
    }

    private void ApplyDamage()
    {
        tile = tile.GetAdjacentTile(sourceDirection);

        if (tile == null)
        {
            timer = null;
            Destroy(this);
            return;
        }
        
        StaticCoroutine.DoCoroutine(EffectsManager.ShockWaveEffectAnim(tile, sourceDirection));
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
        
        // Example: damage 25 against tiles of power 10 and then 15 leaves 15 and then 0, ending
        // the wave. A permanent tile ends it at once.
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

            Destroy(this);
        }
        else
        {
            // apply damage recursively
            ApplyAttackDamage();
            // Reset makes Update step again after 0.04 s.
            timer.Reset();
        }
    }
}
