/// <summary>
/// Six sizes numbered SMALL 0 through LARGE 4, then SPECIAL 5.
/// </summary>
public enum LightSize {
	SMALL,
	SMALLMED,
	MEDIUM,
	MEDLARGE,
	LARGE,
	SPECIAL
}
