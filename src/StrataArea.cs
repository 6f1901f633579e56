/*
 * Holds the inclusive row and column range where Strata.GenerateAreas may anchor this area's
 * chunk, and the chunk to stamp there.
 */
using UnityEngine;

public class StrataArea : MonoBehaviour 
{
	/// <summary>
	/// The bounds limit only the chunk's top-left anchor; the chunk itself may extend beyond them.
	/// </summary>
	[SerializeField] private int minRow;
	[SerializeField] private int minCol;
	[SerializeField] private int maxRow;
	[SerializeField] private int maxCol;
	
	[SerializeField] private StrataChunk chunk;
	
	public int MinRow 
	{ 
		get { return minRow; } 
		set { minRow = value; } 
	}
	
	public int MaxRow 
	{ 
		get { return maxRow; } 
		set { maxRow = value; } 
	}
	
	public int MinCol 
	{ 
		get { return minCol; } 
		set { minCol = value; } 
	}
	
	public int MaxCol 
	{ 
		get { return maxCol; } 
		set { maxCol = value; } 
	}
	
	public StrataChunk Chunk
	{ 
		get { return chunk; } 
		set { chunk = value; } 
	}
}
