public static class ShakePropagator {
	public static void StartPropagate(StrataTile tile, float strength) {
		// TODO: the shake spread comes with a later issue.
	}

	public static void PropagateShake(StrataTile tile, TileDirection direction, float strength, float maxStrength) {
		// TODO: the shake spread comes with a later issue.
	}
}
