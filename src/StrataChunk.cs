/*
 * Stores a small template grid of tile objects that Strata copies onto its own grid, reading it
 * through GetTile by row and column in row-major order. GenerateTiles fills the template with
 * default tiles in local space for editing. A dynamic chunk instead hands out a fresh default tile
 * for any position.
 */
using UnityEngine;

public class StrataChunk : MonoBehaviour 
{
	private const float TILE_ZPOS = 0.0f;
	private const float STARTX = 0.0f;
	private const float STARTY = 0.0f;
	
	[SerializeField] private int rowNum;
	[SerializeField] private int colNum;
	[SerializeField] private Vector2 interval;
	
	[SerializeField] private GameObject defaultTile;
	[SerializeField] private GameObject[] tilesSingle;
	
	public bool isDynamic = false;
	
	void Start() {}
	
	void Update() {}
	
	#region Accessors
	
	public int RowNum
	{
		get { return rowNum; }
		set { rowNum = value; }
	}
	public int ColNum
	{
		get { return colNum; }
		set { colNum = value; }
	}
	public Vector2 Interval
	{
		get { return interval; }
		set { interval = value; }
	}
	
	#endregion

	#region Generation
	
	//=====================================================================
	// Generate all the tiles for the chunk
	//=====================================================================
	public void GenerateTiles()
	{
		// Old tiles are destroyed immediately, which also works in edit mode, before the array is
		// resized to rowNum * colNum.
		if (tilesSingle != null)
			foreach (GameObject oldTile in tilesSingle)
				if (oldTile != null)
					DestroyImmediate(oldTile);
		tilesSingle = new GameObject[rowNum * colNum];
		
		for (int i = 0; i < rowNum; i++)
		{
			for (int j = 0; j < colNum; j++)
			{
				int index = i * colNum + j;
				
				float positionX = STARTX + j * interval.x;
				float positionY = STARTY - i * interval.y;
				float positionZ = TILE_ZPOS;
				// Uses the same depth layering as Strata: 0.001 per row minus 0.00001 per column.
				positionZ += i * 0.001f;
				positionZ -= j * 0.00001f;
				Vector3 position = new Vector3(positionX, positionY, positionZ);
				GameObject newTile = Instantiate(defaultTile, position, Quaternion.identity) as GameObject;
				newTile.transform.parent = this.transform;
				// The local position is set after parenting so that tiles sit relative to the
				// chunk's origin.
				newTile.transform.localPosition = position;
				newTile.name = "ChunkTile_" + i.ToString() + "_" + j.ToString();
				StrataTile newStrataTile = newTile.GetComponent<StrataTile>();
				newStrataTile.Row = i;
				newStrataTile.Col = j;
				
				tilesSingle[index] = newTile;
			}
		}
	}
	
	//=====================================================================
	// Set tile at given position
	//=====================================================================
	public void SetTile(GameObject newTile, int row, int col) 
	{
		int index = row * colNum + col;
		tilesSingle[index] = newTile;
	}
	
	//=====================================================================
	// Get tile at given position
	//=====================================================================
	public GameObject GetTile(int row, int col) {
		// A dynamic chunk ignores the position and returns a new instance of the default tile on
		// each call.
		if (isDynamic)
		{
			return Instantiate(defaultTile);
		}
		
		int index = row * colNum + col;
		return tilesSingle[index];
	}
	
	#endregion
}
