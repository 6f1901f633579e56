/// <summary>
/// Three states numbered NONE 0, LOW 1 and HIGH 2, comparing in that order.
/// </summary>
public enum TileLightState {
	NONE,
	LOW,
	HIGH
}
