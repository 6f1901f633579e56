using UnityEngine;
using System.Collections.Generic;


// handles decorations. decorations go through a "die" process, instead of just being deleted. this is to avoid excess spawning/despawning, and keep a cleaner interup
// for this to work, a lot of decoration values are being stored TWICE.

public class StrataDecoHandler : MonoBehaviour {

	[SerializeField]
	private StrataTile refTile;
	[SerializeField]
	private List<Transform> decorations;
	[SerializeField]
	private List<StrataDeco> decoProperties;


	public void AddChildDecosToList() {
		// Creates the lists first, since serialized lists can still be null when this runs from
		// the editor.
		CheckLists();
		
		foreach (Transform t in transform) {
			tk2dSprite s = t.GetComponent<tk2dSprite>();
			if (s) {

				// double checking is needed, because it should correspond between lists
				if (!decorations.Contains(t)) {
					// A sprite that already has its StrataDeco is listed with it, not given a second.
					StrataDeco own = t.GetComponent<StrataDeco>();
					if (own == null) {
						AddDecoration(t);
					} else {
						decorations.Add(t);
						decoProperties.Add(own);
					}
				}
				int i = decorations.IndexOf(t);

				StrataDeco d = t.GetComponent<StrataDeco>();
				// A new StrataDeco is inserted at the index of its transform so both lists stay
				// aligned by position; an existing component is not added to decoProperties again.
				if (d == null) {
					d = t.gameObject.AddComponent<StrataDeco>();
					decoProperties.Insert(i, d);
				}
			}
		}
	}

	public StrataTile RefTile {
		get {
			return refTile;
		}
		set {
			refTile = value;
		}
	}
	public List<Transform> Decorations { get {
		return decorations;
	} }

	/// <summary>
	/// Always adds a fresh StrataDeco, so calling this on a transform that already has one leaves
	/// two components on it.
	/// </summary>
	public void AddDecoration(Transform deco, bool destructible=false, bool adaptGradient=false, bool destroyed=false) {
		CheckLists();
		
		decorations.Add(deco);
		StrataDeco d = deco.gameObject.AddComponent<StrataDeco>();
		d.destructible = destructible;
		d.adaptGradient = adaptGradient;
		d.destroyed = destroyed;
		decoProperties.Add(d);

		// A deco created as destroyed still goes into both lists, so ReviveDecorations can bring
		// it back later.
		if (destroyed) {
			d.DestroyDeco();
		}
	}

	private void CheckLists() {
		if (decorations == null) {
			decorations = new List<Transform>();
		}

		if (decoProperties == null) {
			decoProperties = new List<StrataDeco>();
		}
	}

	public void DestroyDecorations() {
		foreach (StrataDeco t in decoProperties) {
			if (t && t.destructible) {
				t.DestroyDeco();
			}
		}
	}

	public void ReviveDecorations() {
		foreach (StrataDeco t in decoProperties) {
			if (t && t.destroyed) {
				t.ReviveDeco();
			}
		}
	}

	public void ApplyColorProperties(tk2dSprite sprite, float lightPercentage) {
		foreach (StrataDeco t in decoProperties) {
			// The null check skips entries whose component has been removed, since decoProperties
			// can hold stale references.
			if (t && t.adaptGradient) {
				t.CopyColorProperties(sprite, lightPercentage);
			}
		}
	}
}
