using UnityEngine;

/// <summary>
/// Sits on a placeholder chunk prefab and picks one of its variant chunk prefabs by weight, as
/// TileRandomizer does for tiles.
/// </summary>
public class ChunkRandomizer : MonoBehaviour {
	public GameObject[] chunks;
	public int[] weights;

	public GameObject GetNextChunk(int modifier) {
		return TileRandomizer.Pick(chunks, weights, modifier);
	}
}
