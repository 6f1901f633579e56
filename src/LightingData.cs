/// <summary>
/// One light's effect on one tile. lightPercentage is the bright end, nearest the light, and
/// 1 - lightDeduction the far end; direction is the side the light comes in from.
/// </summary>
public struct LightingData {
	public float lightPercentage;
	public float lightDeduction;
	public LightSource light;
	public bool ignoreGradient;
	public TileDirection direction;
}
