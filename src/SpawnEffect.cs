/*
 * Refills an emptied tile after duration seconds, provided nobody stands on it. Execute starts or
 * cancels the countdown depending on occupancy, Update ends it, and Restore puts back full power
 * and the sprite captured in Start.
 */
using UnityEngine;

public class SpawnEffect : TileEffect 
{
    public float duration;

    [HideInInspector]
    public int spriteId;

    private CountdownTimer timer = null;
    private bool executed = false;
    Digger digger;

	void Awake()
	{
		type = TileEffectType.SPAWN;
	}
	
	void Start()
	{
        // Without save data for this same scene, the sprite is taken from the tile now; otherwise
        // the existing spriteId is kept.
        if (!Singleton<GameManager>.Instance.SaveUtil.HasSaveData() || !Singleton<GameManager>.Instance.SaveUtil.SameScene())
        {
            spriteId = source.SpriteRef.spriteId;
        }

        if (source.TilePower == 0)
        {
            Execute();
        }
	}

	void Update()
	{
		if (executed)
		{
			timer.Update();
			
			// An occupant ends the countdown early. Restore then skips the refill, so a later
			// Execute has to start the countdown again.
			if (source.IsOccupied() || timer.HasElapsed())
			{
				executed = false;
				timer = null;

				Restore();
			}
		}
	}

	#region implemented abstract members of TileEffect

	public override void Execute ()
    {
        if (executed)
        {
            if (source.IsOccupied())
            {
                executed = false;
                timer = null;
            }
        }
        else // timer not active
        {
            if (!source.IsOccupied() && source.TilePower == 0)
            {
				executed = true;
				timer = new CountdownTimer(duration, false);
            }
        }
	}

	#endregion

    private void Restore()
    {
        if (digger == null)
        {
            digger = Singleton<GameManager>.Instance.CurrentDigger;
        }

        // Also skips the refill while the digger is targeting this cell.
        if (!source.IsOccupied() && digger.TargetTile != source)
		{
            GameManager.Instance.SfxManager.Play("Respawn");

            source.TilePower = source.MaxTilePower;
            source.SpriteRef.SetSprite(spriteId);
            source.RestoreDecorations();

			source.RefreshLights();
           	
		}
    }
}
