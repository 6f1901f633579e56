/*
 * Pairs a StrataTile with a TileDirection in a single value.
 */
using UnityEngine;

public struct PathData {
	//	VARIABLES
	public	StrataTile	tile;
	public	TileDirection	direction;
	
	//	CONSTRUCTOR
	public PathData(StrataTile newTile, TileDirection newDirection) {
		tile		= newTile;
		direction	= newDirection;
	}
}
