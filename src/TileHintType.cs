/// <summary>
/// A single hint kind, SPARKLE, which is also the default value 0.
/// </summary>
public enum TileHintType {
	SPARKLE
}
