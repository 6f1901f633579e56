using UnityEngine;

/// <summary>
/// Picks one of its tile prefabs by weight. The modifier is added to the roll, so a large one such as
/// Constants.EDGE_TILE_MODIFIER passes every weight and picks the last prefab, the edge tile.
/// </summary>
public class TileRandomizer : MonoBehaviour {
	public GameObject[] tiles;
	public int[] weights;

	public GameObject GetNextTile(int modifier) {
		return Pick(tiles, weights, modifier);
	}

	public static GameObject Pick(GameObject[] prefabs, int[] weights, int modifier) {
		int total = 0;
		foreach (int weight in weights)
			total += weight;
		int roll = Random.Range(0, total) + modifier;
		for (int i = 0; i < prefabs.Length; i++) {
			roll -= weights[i];
			if (roll < 0)
				return prefabs[i];
		}
		return prefabs[prefabs.Length - 1];
	}
}
