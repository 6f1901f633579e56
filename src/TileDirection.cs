/// <summary>
/// A side of a tile, or none. Saved by name; ChainDamageEffect picks among all the values.
/// </summary>
public enum TileDirection {
	TILE_NONE,
	TILE_NORTH,
	TILE_SOUTH,
	TILE_EAST,
	TILE_WEST
}
