/// <summary>
/// Five trap kinds with NONE as 0, so an unset TileTrap is NONE.
/// </summary>
public enum TileTrap {
	NONE,
	BOMB,
	SPIKE,
	TIME_BOMB,
	CAVE_IN
}
