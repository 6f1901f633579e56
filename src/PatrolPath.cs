using UnityEngine;
using System.Collections;

/// <summary>
/// Patrol route builder: walks up to MAX_PATROL_LENGTH tiles east or west, falling through open
/// tiles and jumping where blocked, then swaps direction for the next call.
/// </summary>
public class PatrolPath : PathCreator
{
	public PatrolPath()
	{
		direction1 = TileDirection.TILE_EAST;
		direction2 = TileDirection.TILE_WEST;
		retryCount = Constants.MAX_PATROL_RETRY;
	}

	public override void CreatePath(ArrayList path, Digger digger)
	{
		// Planning a fresh route refills the retry budget.
		retryCount = Constants.MAX_PATROL_RETRY;
		/*
		 * check tile east or west of digger's position			//
		 * if east or west does not exist or is unbreakable		//
		 * then check above tile if jumpSpeed != 0				//
		 * basically: plot one tile to east or west			    //
		 * if no tile, or east and west aren't available then     //
		 * plot one tile above curr tile if monster can jump      //
		 * if no tile north, then test unmovable                  //
		 * 														//
		 * then check direction chosen and make monster follow	//
		 * 														//
		 * if a tile is unmovable, switch directions between east/west, and calc
		 * 
		 */

		prevTile = digger.CurrentTile;

		StrataTile tile = digger.CurrentTile.GetAdjacentTile(direction1);
		TileDirection plotDir = direction1;

		int count = 0;
		// Falls back to the other side, then to the tile above, when the preferred side is missing
		// or solid.
		if( tile == null || tile.TilePower > 0 )
		{
			tile = digger.CurrentTile.GetAdjacentTile(direction2);
			plotDir = direction2;
		}

		if( tile == null || tile.TilePower > 0 )
		{
			tile = digger.CurrentTile.GetAdjacentTile(TileDirection.TILE_NORTH);
		}

		for(; count < Constants.MAX_PATROL_LENGTH; count++)
		{
			if( tile == null || tile.TilePower > 0 )
			{
				// A blocked step ends the route unless a jump gets past it.
				if( !CheckJump(ref path, ref tile, ref plotDir, digger) )
					break;
			}

			tile.AddMarker(digger.gameObject);
			PathData data = new PathData(tile, plotDir);
			prevTile = tile;

			// Only open tiles go in the path, yet every visited tile is marked.
			if( tile != null && tile.TilePower == 0 )
			{
				path.Add(data);
			}

			tile = tile.GetAdjacentTile(plotDir);
			// Any drop below the next tile is added as south steps before moving on.
			CheckFall(ref path, ref tile);
		}

		// flip direction if last direction moved was east/west
		if (plotDir == direction1)
		{
			TileDirection dir = direction1;
			direction1 = direction2;
			direction2 = dir;
		}
	}
	
	public void CheckFall(ref ArrayList path, ref StrataTile adjacentTile)
	{
		while(adjacentTile != null && adjacentTile.CanFall())
		{
			path.Add(new PathData(adjacentTile, TileDirection.TILE_SOUTH));
			adjacentTile = adjacentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
		}
	}

	public bool CheckJump(ref ArrayList path, ref StrataTile adjacentTile, ref TileDirection direction, Digger digger)
	{
		int timesJumped = digger.Jump;

		// This is to prevent the monster from jumping/going in a direction that it will be unable to return from.
		// If the current tile is not the immediate north tile, TILE_NONE will get us to the immediate north tile.
		if( adjacentTile == null || adjacentTile.TilePower > 0 )
		{
			adjacentTile = prevTile.GetAdjacentTile(TileDirection.TILE_NORTH);
		}

		if (adjacentTile != null && adjacentTile.TilePower == 0)
		{
			for (; adjacentTile != null && timesJumped != 0; timesJumped--)
			{
				path.Add(new PathData(adjacentTile, TileDirection.TILE_NORTH));

				// this part is for	if tile is north and tile in direction is accessible,
				// then approach it. second part of if condition causes monster to possibly make errors
				// if it does not check the direction it is going.
				StrataTile temp = adjacentTile.GetAdjacentTile(direction);
				if (temp != null && temp.TilePower == 0)
				{
					adjacentTile = temp;
					return true;
				}

				// if it is a sideways direction, then set direction to none now that direction is irrelevant.
				// because mosnter cannot destroy diagonal tiles.
				adjacentTile = adjacentTile.GetAdjacentTile(TileDirection.TILE_NORTH);
				direction = TileDirection.TILE_NONE;
			}
		}

		return false;
	}

	public override void ConsumeRetryCount()
	{
		// Clamped at zero so RetryLimitReached stays true.
		retryCount = retryCount == 0 ? 0 : retryCount - 1;
	}

	public override void ResetRetryCount()
	{
		retryCount = Constants.MAX_PATROL_RETRY;
	}

	public override bool RetryLimitReached()
	{
		return retryCount == 0;
	}

	public override void TrimPath(ArrayList path, Digger digger)
	{
		int trimIndex = -1;
		for (int i = 0; i < path.Count; i++)
		{
			PathData pathData = (PathData)path[i];

			// Cuts the path at the first solid or permanent tile, or at the first step upward for
			// a non-jumper, dropping everything after it.
			if(pathData.tile.TilePower > 0 || pathData.tile.Permanent
				|| (digger.CurrentTile.Row > pathData.tile.Row && digger.Jump == 0)) // monster will not attempt to go up a tile if jump is 0
			{
				trimIndex = i;
				break;
			}
		}

		if(trimIndex >= 0)
			path.RemoveRange(trimIndex, path.Count - trimIndex);	
	}

	private TileDirection direction1, direction2;

	// used to test direction first chosen for being completely blocked off.
	// if direction2 also is blocked, then this monster is useless
	// if it can reach a tile with no WAY, then the monster will wait forever because it has no way to reach its goal

	private StrataTile prevTile;
	private int retryCount;
}
