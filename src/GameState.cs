/// <summary>
/// NORMAL saves; TEST turns saving off and hands out test items.
/// </summary>
public enum GameState {
	NORMAL,
	TEST
}
