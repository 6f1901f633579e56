using UnityEngine;

/// <summary>
/// Sits on the pooled DecoClone marker and copies the decorations under a tile as plain sprites,
/// with no movement or lighting, for a treasure to fly away with.
/// </summary>
public class DecoCloner : MonoBehaviour {
	/// <summary>
	/// source is a deco handler or a tile. Decorations already hidden by the dig are copied too, and
	/// the tile's own sprite is not.
	/// </summary>
	public void Init(GameObject source) {
		// A reused clone drops the copies of its last use.
		foreach (Transform old in transform) {
			old.parent = null;
			Destroy(old.gameObject);
		}

		foreach (StrataDeco deco in source.GetComponentsInChildren<StrataDeco>(true)) {
			tk2dSprite original = deco.GetComponent<tk2dSprite>();
			GameObject copy = new GameObject(deco.name);
			copy.transform.parent = transform;
			copy.transform.position = deco.transform.position;
			copy.transform.localScale = deco.transform.lossyScale;
			tk2dSprite sprite = copy.AddComponent<tk2dSprite>();
			sprite.SetSprite(original.Collection, original.spriteId);
			sprite.color = original.color;
			sprite.FlipX = original.FlipX;
		}
	}
}
