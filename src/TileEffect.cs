/*
 * Base for tile behaviours. Subclasses read source in Start, so SetSource must be called before
 * then; each subclass sets type in Awake.
 */
using UnityEngine;

public abstract class TileEffect : MonoBehaviour
{
	#region implemented abstract members of TileEffect

	public abstract void Execute();

	#endregion

	protected TileEffectType type;
	protected StrataTile source;
	protected TileDirection sourceDirection = TileDirection.TILE_NONE;

	protected TileEffect ()
	{
		
	}

	public void SetSource(StrataTile tile)
	{
		source = tile;
	}

	public virtual void SetDirection(TileDirection direction)
	{
		sourceDirection = direction;
	}

 	public TileEffectType EffectType { get { return type; } }
}
