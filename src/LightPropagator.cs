using UnityEngine;
using System.Collections;

public static class LightPropagator {
	public static IEnumerator PropagateLight(LightSource source, StrataTile startTile) {
		// TODO: issue 6 and later give the light flood; until then nothing is lit.
		yield break;
	}
}
