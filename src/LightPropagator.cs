using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Spreads a light from its tile over the grid. The source tile is fully lit; going on, the light
/// loses the light's emptyLightDeduct through each open tile and filledLightDeduct through each
/// solid one, so each tile gets its brightness on the side the light comes in from and, at its far
/// side, that brightness less its own deduction. The spread stops at the light's radius in tiles or
/// where it grows too dim to see.
/// </summary>
public static class LightPropagator {
	private static readonly TileDirection[] DIRECTIONS = {
		TileDirection.TILE_NORTH, TileDirection.TILE_SOUTH, TileDirection.TILE_EAST, TileDirection.TILE_WEST
	};

	public static IEnumerator PropagateLight(LightSource source, StrataTile startTile) {
		// Tiles are taken brightest first, so each is lit by the brightest way the light reaches it.
		Dictionary<StrataTile, float> reached = new Dictionary<StrataTile, float>();
		Dictionary<StrataTile, int> steps = new Dictionary<StrataTile, int>();
		Dictionary<StrataTile, TileDirection> from = new Dictionary<StrataTile, TileDirection>();
		HashSet<StrataTile> done = new HashSet<StrataTile>();
		reached[startTile] = 1f;
		steps[startTile] = 0;
		from[startTile] = TileDirection.TILE_NONE;

		while (reached.Count > done.Count) {
			StrataTile tile = null;
			foreach (KeyValuePair<StrataTile, float> entry in reached)
				if (!done.Contains(entry.Key) && (tile == null || entry.Value > reached[tile]))
					tile = entry.Key;
			done.Add(tile);

			float deduct = tile.TilePower > 0 || tile.Permanent ? source.filledLightDeduct : source.emptyLightDeduct;
			LightingData ld = new LightingData();
			ld.light = source;
			ld.direction = from[tile];
			ld.lightPercentage = reached[tile];
			ld.lightDeduction = 1f - (reached[tile] - deduct);
			// The digger's own tile shows the light as it is, with no gradient.
			ld.ignoreGradient = tile == startTile;
			tile.Lit(source.GetInstanceID(), ld);
			source.AddLitTile(tile);

			float next = reached[tile] - deduct;
			if (steps[tile] >= source.GetRadius() || next < Constants.MIN_EMPTY_LIGHT_PERCENTAGE)
				continue;
			foreach (TileDirection direction in DIRECTIONS) {
				StrataTile neighbour = tile.GetAdjacentTile(direction);
				if (neighbour == null || done.Contains(neighbour) || (reached.ContainsKey(neighbour) && reached[neighbour] >= next))
					continue;
				reached[neighbour] = next;
				steps[neighbour] = steps[tile] + 1;
				from[neighbour] = StrataTile.GetOppositeDirection(direction);
			}
		}
		yield break;
	}
}
