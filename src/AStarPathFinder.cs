/*
 * Finds a route for a digger across a grid of strata tiles with A*. Each step is scored by how
 * hard the tile is to dig, and the route is written into the caller's list. FindPath stores the
 * digger's dig power in a static field, which the step-cost formula reads. It seeds the open list
 * with the start tile. It then repeatedly moves the open node with the lowest cost plus Manhattan
 * distance into the closed list and expands that node's neighbours through GetAdjacentList. When
 * the end tile is popped, the parent chain is walked back to build the path and, optionally, to
 * mark tiles and set marker directions on the digger.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Search node for one tile reached from its parent with an accumulated cost; count is the number
/// of steps from the start node, and the depth limit checks it.
/// </summary>
public class ASPD {
	/*reference to the tile*/
	public StrataTile tile;
	/*reference to the parent node*/
	public ASPD parent;
	/*the cost of the next digging*/
	public int currentCost;
	/*distance to ancestor*/
	public int count;
    /*direction for ancestor*/
    public TileDirection direction;
	public ASPD(StrataTile newTile, ASPD newParent, int newCost, TileDirection newDirection) {
		this.tile = newTile;
		this.parent = newParent;
		this.currentCost = newCost;
        this.direction = newDirection;
        if (this.parent == null) {
            this.count = 0;
        } else {
            this.count = this.parent.count + 1;
        }
	}
}

public class AStarPathFinder  {
	/// <summary>
	/// Taken from the digger passed to FindPath at each call.
	/// </summary>
	private static int digPower;
	/// <summary>
	/// Returns true and fills path when end is reached within the depth limit; path runs in walking
	/// order, start excluded and end included. If start equals end, it returns true and adds
	/// nothing. Nodes whose count exceeds limit are not expanded, so with the default limit of 10,
	/// a route longer than 11 steps is not found.
	/// </summary>
	public static bool FindPath(Digger digger, ArrayList path, StrataTile start, StrataTile end, int limit = 10, bool mark = true) {
		digPower = digger.DigPower;
		ArrayList open = new ArrayList();
		ArrayList closed = new ArrayList();
		bool foundPath = false;
		open.Add(new ASPD(start,null,0, TileDirection.TILE_NONE));
		do {
			ASPD currentNode = GetNextASPD(open, end);
			closed.Add(currentNode);
			if(currentNode.tile == end) {
				foundPath = true;
				break;
			}
			ArrayList adjList = GetAdjacentList(currentNode, start, end, limit);
			foreach(ASPD child in adjList){
				if(GetTileIndex(closed, child.tile) != -1) {
	                continue;
	            }
				int inOpen = GetTileIndex(open, child.tile);
				if(inOpen != -1) {
					// This is the same step cost GetAdjacentList used, so it equals
					// child.currentCost; the queued node is replaced only when this route is
					// strictly cheaper. Example: TilePower 5 with dig power 2 gives ceil(2.5)+1 =
					// 4, plus SOLID_TILE_COST; an empty tile costs 1.
					int cost = currentNode.currentCost + Mathf.CeilToInt(child.tile.TilePower/(float)digPower) + 1 + (Constants.SOLID_TILE_COST * (child.tile.TilePower > 0 ? 1 : 0));
					if(cost < ((ASPD)(open[inOpen])).currentCost) {
						open.RemoveAt(inOpen);
						open.Insert(inOpen,child);
					}
				} else {
					open.Add(child);
				}
			}
		} while(open.Count > 0);
		if(foundPath) {
			// The end node was the last one added to closed before the break.
			ASPD curr = (ASPD)closed[closed.Count - 1];
			while(curr.tile != start) {
				if(mark) {
					curr.tile.AddMarker(digger.gameObject);
				}
				path.Insert(0,new PathData(curr.tile, curr.direction));
				curr = curr.parent;
			}
			if(digger.MonsterAttr == null) {
				for(int i = 0; i < path.Count; i++) {
					PathData pd = ((PathData)path[i]);
					if(i == 0) {
						digger.SetMarkerDirection(new PathData(digger.CurrentTile, TileDirection.TILE_NONE), pd);
					} else {
						digger.SetMarkerDirection((PathData)path[i-1],pd);
					}
				}
				digger.UpdatePathEnd();
			}
		}

		return foundPath;
	}

	/// <summary>
	/// Selects the node with the lowest cost so far plus Manhattan distance to end, and removes it
	/// from open. Because of the &lt;= test, a tie goes to the node added later.
	/// </summary>
	private static ASPD GetNextASPD(ArrayList open, StrataTile end) {
		ASPD selected = (ASPD)open[0];
		int h = Mathf.Abs(selected.tile.Row - end.Row) + Mathf.Abs(selected.tile.Col - end.Col);
		int lowest = selected.currentCost + h;
		int idx = 0;
		for(int i = 1; i < open.Count; i++) {
			ASPD curr = ((ASPD)open[i]);
		    h = Mathf.Abs(curr.tile.Row - end.Row) + Mathf.Abs(curr.tile.Col - end.Col);
		    int totalCost = curr.currentCost + h;
			if(totalCost <= lowest) {
				lowest = totalCost;
		        selected = curr;
				idx = i;
			}
		}
		open.RemoveAt(idx);
		return selected;
	}
	private static int GetTileIndex(ArrayList pathList, StrataTile tile) {
		for(int i = 0 ; i < pathList.Count; i++) {
			if(((ASPD)pathList[i]).tile == tile) {
				return i;
			}
		}
		return -1;
	}
    private static ArrayList GetAdjacentList(ASPD parent, StrataTile start, StrataTile end, int limit) {
        ArrayList adj = new ArrayList();
		// Depth cap: a node more than limit steps from the start yields no neighbours.
		if(parent.count > limit) {
			return adj;
		}
        StrataTile parentTile = parent.tile;

		//top
		StrataTile child = parentTile.GetAdjacentTile(TileDirection.TILE_NORTH);
        if (child != null && !child.Permanent) {
            int cost = parent.currentCost + Mathf.CeilToInt(child.TilePower/(float)digPower) + 1 + (Constants.SOLID_TILE_COST * (child.TilePower > 0 ? 1 : 0));
			adj.Add(new ASPD(child, parent, cost, TileDirection.TILE_NORTH));
        }
		//bottom
		child = parentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
        if (child != null && !child.Permanent) {
            int cost = parent.currentCost + Mathf.CeilToInt(child.TilePower/(float)digPower) + 1 + (Constants.SOLID_TILE_COST * (child.TilePower > 0 ? 1 : 0));
			adj.Add(new ASPD(child, parent, cost, TileDirection.TILE_SOUTH));
        }
		//right
		child = parentTile.GetAdjacentTile(TileDirection.TILE_EAST);
        if (child != null && !child.Permanent) {
				// While parentTile.CanFall() is true, sideways steps are allowed only into tiles
				// with zero TilePower; north and south steps have no such restriction.
				if(!parentTile.CanFall() || child.TilePower == 0) {
	            int cost = parent.currentCost + Mathf.CeilToInt(child.TilePower/(float)digPower) + 1 + (Constants.SOLID_TILE_COST * (child.TilePower > 0 ? 1 : 0));
					adj.Add(new ASPD(child, parent, cost, TileDirection.TILE_EAST));
				}
        }
		//left
		child = parentTile.GetAdjacentTile(TileDirection.TILE_WEST);
        if (child != null && !child.Permanent) {
				if(!parentTile.CanFall() || child.TilePower == 0) {
	            int cost = parent.currentCost + Mathf.CeilToInt(child.TilePower/(float)digPower) + 1 + (Constants.SOLID_TILE_COST * (child.TilePower > 0 ? 1 : 0));
					adj.Add(new ASPD(child, parent, cost, TileDirection.TILE_WEST));
				}
		}

		return adj;
	}
}
