using UnityEngine;

/// <summary>
/// Spreads a shake through the tiles in straight lines. Each tile shakes by its share of the
/// strength, capped at Constants.MAX_SHAKE_STRENGTH, and passes on what is left after
/// SHAKE_EMPTY_DEDUCT for an open tile or SHAKE_FILLED_DEDUCT for a solid one.
/// </summary>
public static class ShakePropagator {
	/// <summary>
	/// Shakes the tile and spreads the shake from it in all four directions.
	/// </summary>
	public static void StartPropagate(StrataTile tile, float strength) {
		float left = strength - Deduction(tile);
		Shake(tile, strength, strength);
		PropagateShake(tile.GetAdjacentTile(TileDirection.TILE_NORTH), TileDirection.TILE_NORTH, left, strength);
		PropagateShake(tile.GetAdjacentTile(TileDirection.TILE_SOUTH), TileDirection.TILE_SOUTH, left, strength);
		PropagateShake(tile.GetAdjacentTile(TileDirection.TILE_EAST), TileDirection.TILE_EAST, left, strength);
		PropagateShake(tile.GetAdjacentTile(TileDirection.TILE_WEST), TileDirection.TILE_WEST, left, strength);
	}

	/// <summary>
	/// Shakes the tile and those beyond it in the direction while strength is left. maxStrength is
	/// the strength the shake started with; the shake lasts less as it fades.
	/// </summary>
	public static void PropagateShake(StrataTile tile, TileDirection direction, float strength, float maxStrength) {
		for (; tile != null && strength > 0; tile = tile.GetAdjacentTile(direction)) {
			Shake(tile, strength, maxStrength);
			strength -= Deduction(tile);
		}
	}

	private static float Deduction(StrataTile tile) {
		return tile.TilePower > 0 ? Constants.SHAKE_FILLED_DEDUCT : Constants.SHAKE_EMPTY_DEDUCT;
	}

	private static void Shake(StrataTile tile, float strength, float maxStrength) {
		// Offsets are a fraction of a tile, MIN_SHAKE to MAX_SHAKE at full strength.
		float share = Mathf.Clamp(strength, 0f, Constants.MAX_SHAKE_STRENGTH) / Constants.MAX_SHAKE_STRENGTH * Constants.DEFAULT_INTERVAL.x;
		Vector3 displacement = new Vector3(Random.Range(Constants.MIN_SHAKE, Constants.MAX_SHAKE) * share,
			Random.Range(Constants.MIN_SHAKE, Constants.MAX_SHAKE) * share, 0f);
		tile.Shake(displacement, Constants.SHAKE_BASE_DURATION * strength / maxStrength);
	}
}
