/// <summary>
/// A finite treasure picked up: the scene and the tile it came from.
/// </summary>
public class TreasureData {
	public string sceneName;
	public string itemName;
	public int row;
	public int col;
}
