/// <summary>
/// Five effect kinds, numbered 0 for CHAIN_DAMAGE through 4 for WEAK.
/// </summary>
public enum TileEffectType {
	CHAIN_DAMAGE,
	FALL,
	SHOCKWAVE,
	SPAWN,
	WEAK
}
