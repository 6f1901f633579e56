/// <summary>
/// Four modes with NONE first, so a default PathDrawMode is NONE.
/// </summary>
public enum PathDrawMode {
	NONE,
	DISTANT_TAP,
	SWIPE_NEW,
	SWIPE_APPEND
}
