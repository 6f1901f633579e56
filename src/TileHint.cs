using UnityEngine;

/// <summary>
/// A hint shown on a tile until it is dug or its treasure taken.
/// </summary>
public abstract class TileHint : MonoBehaviour {
	public abstract void DestroyHint();
}
