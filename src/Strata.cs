/*
 * Builds and runs one level's tile grid. Tiles are held both as a serialized row-major list and,
 * once Start runs, as a row-by-column array that the getters and replacement code keep in step. On
 * entry it either restores saved state through the save manager or generates content by stamping
 * area and chunk templates at random spots that do not overlap, then links each tile to its
 * neighbours. During play it records treasures, items and traps picked up so they can be saved,
 * reported or taken back, saves on a timer, and tracks each level's best results in static shared
 * state. Editor methods grow, fill and renumber the grid before play.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// GenerateTiles and FillEdges read the TileRandomizer on this same object.
/// </summary>
[RequireComponent(typeof(TileRandomizer))]
public class Strata : MonoBehaviour 
{
	// Serialized fields
	[SerializeField] private int rowNum;
	/// <summary>
	/// Grid height and width. A tile's flat index is row * colNum + col, so changing colNum without
	/// rebuilding tilesSingle shifts every lookup.
	/// </summary>
	[SerializeField] private int colNum;
	[SerializeField] private int darkness;
	/// <summary>
	/// Chunk templates scattered over sectors by GenerateChunks. chunkNum[i] gives how many copies
	/// of chunks[i] to place, and defaults to one when chunkNum is shorter.
	/// </summary>
	[SerializeField] private StrataChunk[] chunks = null;
	[SerializeField] private int[] chunkNum = null;
	/// <summary>
	/// Each area stamps one chunk at a random anchor inside its own row and column bounds. Areas
	/// are placed before chunks, so chunks must avoid them.
	/// </summary>
	[SerializeField] private StrataArea[] areas = null;
	[SerializeField] private GameQuest[] quests = null;
	/// <summary>
	/// World position of tile (0,0). Each column adds interval.x and each row subtracts interval.y,
	/// so rows grow downward.
	/// </summary>
	[SerializeField] private Vector2 startPos;
	[SerializeField] private Vector2 interval;
	/// <summary>
	/// Flat row-major list of every tile object, serialized so that a grid built in the editor
	/// survives into play. Start builds the tiles array from it.
	/// </summary>
	[SerializeField] private List<GameObject> tilesSingle;
	/// <summary>
	/// Optional fixed start for the digger. When it is unset, GetStartTile searches the top row.
	/// </summary>
	[SerializeField] private StrataTile startTile;
	
	// Dynamically modified private fields
	private StrataTile[][] tiles;
	/// <summary>
	/// ChunkData of every chunk placed in the current build; PlaceChunk uses it to reject overlaps.
	/// </summary>
	private ArrayList chunkList;
	/// <summary>
	/// Maps an item name to the count picked up since the last clear. RegisterAcquiredItem adds to
	/// it, and RemoveAcquiredItems and UpdateItemAchievements read it.
	/// </summary>
	private Dictionary<string, int> acquiredItems;
	private Dictionary<string, int> acquiredTraps;
	private string sceneName;
	private int totalFTNum;
	/// <summary>
	/// True until Start loads a saved state. It gates whether RemoveAcquiredTreasures reports
	/// treasure items to find quests.
	/// </summary>
	private bool firstEnter;

	// Editor fields
	public bool metaLevel = false;
	public bool tutorial = false;
	/// <summary>
	/// When set, PlaceChunk shifts an area's or chunk's anchor inward so the template stays inside
	/// the border instead of being clipped.
	/// </summary>
	public bool fitArea = false;
	public bool fitChunk = false;
	/// <summary>
	/// When set, Start skips random area and chunk generation and instead resolves in place every
	/// tile that carries a TileRandomizer, and ReplaceTile no longer rerolls randomized prefabs.
	/// </summary>
	public bool manualChunks = false;
	/// <summary>
	/// Sector size used to scatter chunks; a zero in either dimension disables GenerateChunks.
	/// </summary>
	public int sectorWidth;
	public int sectorHeight;
	public float camZoom;
	public string bgm;
	public Vector3 camOffset;
	public GameObject emptyTilePrefab;
	
	// Non-editor public fields
	public List<TreasureData> atLocal;
	public CountdownTimer saveTimer;
	/// <summary>
	/// Treasures found across all levels, shared by every instance. Entries are filtered by
	/// sceneName when read, and atLocal holds this visit's finds until CopyAcquiredTreasures
	/// appends them here.
	/// </summary>
	public static List<TreasureData> acquiredTreasures;
	/// <summary>
	/// Best results per scene name, created on first use by SaveCompletedStrata.
	/// </summary>
	public static Dictionary<string, StrataStats> completedStrata;
	public static StrataData currentStrataData;
	public static bool openSeqDone;
	
	#region MonoBehaviour logic
	
	//=====================================================================
	// Initialize component
	//=====================================================================
	private void Awake() 
	{
		atLocal = new List<TreasureData>();
		totalFTNum = 0;
		firstEnter = true;
		
		// Register to GameManager first thing
		GameManager.Instance.CurrentStrata = this;
		
		// The scene name keys quest progress, treasure records and completed stats, so it is
		// captured before any of them are read.
		sceneName = Application.loadedLevelName;
		
		acquiredItems = new Dictionary<string, int>();
		acquiredTraps = new Dictionary<string, int>();
		
		if (quests != null)
		{
			for (int i = 0; i < quests.Length; i++)
			{
				// Storing each quest's array position lets saved QuestData.index values find the
				// same quest again in Start.
				quests[i].index = i;
			}
		}
		
		// Meta levels keep the rewards collected so far; every other level starts with them
		// cleared.
		if (!metaLevel)
		{
			GameManager.Instance.ClearRewards();
		}

		GameManager.Instance.StartBuildTime();
	}
	
	//=====================================================================
	// Build strata (either generate or load)
	// Preconditions: GameManager initialized
	//=====================================================================
	private void Start()
	{
		// Create the chunk list
		chunkList = new ArrayList();
		
		// Construct the 2D array method
		Construct2dArray();
		
		// The grid array built just above must exist before loading or generating, because
		// ReplaceTile only updates tiles[row][col] once the array is there; without it, lookups
		// would keep returning the replaced old tiles.
		SaveManager save = GameManager.Instance.SaveUtil;
		
		GameManager.Instance.tutorialHandler.InitIcons();

		// A save for this same scene restores the level instead of generating a new one.
		if (save.SameScene())
		{
			save.LoadQuestsProgress();
			
			if (GameManager.Instance.QuestsProgress.ContainsKey(sceneName))
			{
				foreach (QuestData data in GameManager.Instance.QuestsProgress[sceneName])
				{
					// Quests marked resolved in the saved progress are resolved again here, looked
					// up by the index assigned in Awake.
					if (data.resolved)
					{
						quests[data.index].ResolveQuest(false);
					}
				}
			}
			
			save.LoadStrata(this);
			// Loaded tiles are new objects, so adjacency is rebuilt right after loading them and
			// before monsters and boulders are loaded.
			UpdateTileAdjacency();
			save.LoadMonsters(this);
			save.LoadBoulders(this);
			// Marks a resumed visit, so RemoveAcquiredTreasures below does not report items to
			// find quests again.
			firstEnter = false;
		}
		else 
		{
			// Physically generate tiles
			if (!metaLevel)
			{
				// Generate all areas
				if (manualChunks)
				{
					// Each tile that carries a TileRandomizer is swapped for the variant it picks,
					// keeping its row and column.
					TileRandomizer[] allTiles = FindObjectsOfType<TileRandomizer>();
					
					foreach (TileRandomizer tileRando in allTiles)
					{
						StrataTile tile = tileRando.GetComponent<StrataTile>();
						
						if (tile != null) ReplaceTile(tileRando.GetNextTile(0), tile.Row, tile.Col, 0, true);
					}
				}
				else
				{
					// Areas go first so that chunk placement treats them as occupied space.
					GenerateAreas();
					
					// Generate chunks
					GenerateChunks();
				}
			}
			
			// Finalize tile adjacency
			UpdateTileAdjacency();
		}
		
		save.LoadTutorial();
		
		// Treasures must be loaded before GetAcquiredTreasures reads the static list below.
		save.LoadAcquiredTreasures();
		
		save.LoadCompletedStrata();
		
		// Strips treasures already found in earlier visits to this scene, then any recorded
		// locally in this visit.
		RemoveAcquiredTreasures(GetAcquiredTreasures(false));
		RemoveAcquiredTreasures(atLocal);
		
		// Update writes a save each time this interval elapses. Until this line runs the timer is
		// null, and Update does nothing.
		saveTimer = new CountdownTimer(Constants.SAVE_FREQUENCY);
		
		string levelName = Application.loadedLevelName;
		
		Light[] lights = FindObjectsOfType<Light>();
		foreach (Light light in lights) 
		{ 
			if (light.type == LightType.Directional)
			{
				light.gameObject.SetActive(false);
			}
		}
		
		// Only the listed scenes push a start event through GAHelper.
		if (levelName == "TitleScreen" ||
		    levelName == "ModLevel1" ||
		    levelName == "ModLevel5" || 
		    levelName == "ModLevel10" || 
		    levelName == "EgyptLevel1" ||
		    levelName == "EgyptLevel10" ||
		    levelName == "AtlanLevel1" ||
		    levelName == "AtlanLevel10" ||
		    levelName == "MetaLevel1")
		{
			GAHelper.PushStartStrataEvent(levelName);
		}
	}
	
	// Update is called once per frame
	//=====================================================================
	// Update elapsed time for save
	//=====================================================================
	private void Update () 
	{
		// The null check covers frames before Start has created the timer.
		if (saveTimer != null)
		{
			saveTimer.Update();
			
			if (saveTimer.HasElapsed())
			{
				GameManager.Instance.SaveUtil.SaveData();
				// Resetting after each save keeps saves periodic; without it, a save would run
				// every frame once the timer elapsed.
				saveTimer.Reset();
			}
		}
	}
	
	#endregion
	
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
	public int Darkness
	{
		get { return darkness; }
		set { darkness = value; }
	}
	public Vector2 Interval
	{
		get { return interval; }
		set { interval = value; }
	}
	public string SceneName
	{ 
		get { return sceneName; }
	}
	public GameQuest[] Quests
	{ 
		get { return quests; }
	}
	public Dictionary<string, int> AcquiredItems
	{ 
		get { return acquiredItems; }
	}
	public Dictionary<string, int> AcquiredTraps
	{ 
		get { return acquiredTraps; }
	}
	/// <summary>
	/// Set from outside this class. SaveCompletedStrata reports it as the level's total treasure
	/// count.
	/// </summary>
	public int TotalFTNum
	{ 
		get { return totalFTNum; }
		set { totalFTNum = value; }
	}
	
	#endregion
	
	#region Control methods

	//=====================================================================
	// Enable transparent tile sprites for easier editing
	//=====================================================================
	[ExecuteInEditMode]
	public void ShowEmptyTiles()
	{
		// Only tiles that are not permanent, have zero power and carry no StrataPortal are made
		// fully transparent. Their colour channels are kept.
		foreach (GameObject tileObj in tilesSingle)
		{
			StrataTile tile = tileObj.GetComponent<StrataTile>();
			if (!tile.Permanent && tile.TilePower == 0 && tile.GetComponent<StrataPortal>() == null)
			{
				tk2dSprite sprite = tileObj.GetComponent<tk2dSprite>();
				Color color = sprite.color;
				sprite.color = new Color(color.r, color.g, color.b, 0.0f);
			}
		}
	}
	
	//=====================================================================
	// Disable transparent tile sprites for final visuals
	//=====================================================================
	[ExecuteInEditMode]
	public void HideEmptyTiles()
	{
		// Restores full opacity to the same set of tiles that ShowEmptyTiles changes.
		foreach (GameObject tileObj in tilesSingle)
		{
			StrataTile tile = tileObj.GetComponent<StrataTile>();
			if (!tile.Permanent && tile.TilePower == 0 && tile.GetComponent<StrataPortal>() == null)
			{
				tk2dSprite sprite = tileObj.GetComponent<tk2dSprite>();
				Color color = sprite.color;
				sprite.color = new Color(color.r, color.g, color.b, 1.0f);
			}
		}
	}
	
	//=====================================================================
	// Return whether all quests are resolved
	//=====================================================================
	public bool AllQuestsResolved() 
	{ 
		// Stops at the first unresolved quest; an empty quest array counts as all resolved.
		foreach (GameQuest quest in quests) 
		{ 
			if (!quest.IsResolved()) 
			{ 
				return false; 
			} 
		}
		
		return true;
	}
	
	//=====================================================================
	// Remove acquired items from strata
	//=====================================================================
	public void RemoveAcquiredTreasures(List<TreasureData> acquiredList) 
	{ 
		// Each record's row and col index the grid array, so this needs the array built in Start.
		foreach (TreasureData data in acquiredList) 
		{ 
			StrataTile tile = tiles[data.row][data.col];
			
			// Only on a first entry are item treasures reported to every FindQuest, so items
			// picked up earlier can count toward find quests.
			if (firstEnter && tile.Treasure is AddInvCommand)
			{
				foreach (FindQuest quest in Object.FindObjectsOfType<FindQuest>())
				{
					quest.CheckQuestItem(((AddInvCommand)tile.Treasure).GetItem());
				}
			}
			
			// Only solid tiles (power above zero) lose their decorations, treasure and hint; empty
			// tiles are left alone.
			if (tile.TilePower > 0) 
			{ 
				tile.RemoveDecorations(); 
				tile.DestroyTreasure();
				tile.DestroyHint();
			}
		}
	}
	
	//=====================================================================
	// Resolve all unresolved quests of the given type
	//=====================================================================
	public void ResolveQuests(QuestType type, Hashtable param = null)
	{
		// Resolved quests are skipped; every other quest receives the type and the optional
		// parameters.
		foreach (GameQuest quest in quests)
		{
			if (!quest.IsResolved())
			{
				quest.ResolveQuest(type, param);
			}
		}
		
		// The HUD progress is refreshed only outside meta levels.
		if (!metaLevel)
		{
			GameManager.Instance.StrataHud.ResolveQuestProgress(Quests, true);
		}
	}
	
	//=====================================================================
	// Remove acquired items from Digger inventory
	//=====================================================================
	public void RemoveAcquiredItems() 
	{
		Digger digger = GameManager.Instance.CurrentDigger;
		
		// Takes back the counts gathered by RegisterAcquiredItem. Clearing afterward means a
		// second call removes nothing more.
		foreach (KeyValuePair<string, int> pair in acquiredItems) 
		{ 
			digger.Inventory.RemoveItemEntry(pair.Key, pair.Value);
		}
		
		acquiredItems.Clear();
	}
	
	//=====================================================================
	// Remove acquired traps from Digger inventory
	//=====================================================================
	public void RemoveAcquiredTraps()
	{
		Digger digger = GameManager.Instance.CurrentDigger;
		
		// Works the same as RemoveAcquiredItems, but on the digger's traps and the counts from
		// RegisterAcquiredTrap.
		foreach (KeyValuePair<string, int> pair in acquiredTraps) 
		{ 
			digger.Traps.RemoveItemEntry(pair.Key, pair.Value);
		}
		
		acquiredTraps.Clear();
	}
	
	//=====================================================================
	// Put item in list of items to remove on death
	// Preconditions: Add to existing item's quantity otherwise prepare
	// for new item entry
	//=====================================================================
	public void RegisterAcquiredItem(string item, int num)
	{
		// Counts accumulate per name: registering 2 and then 3 of one item leaves 5.
		if (acquiredItems.ContainsKey(item)) 
		{ 
			acquiredItems[item] += num; 
		}
		else 
		{ 
			acquiredItems.Add(item, num); 
		}
	}
	
	//=====================================================================
	// Put trap in list of traps to remove on death
	// Preconditions: Add to existing item's quantity otherwise prepare
	// for new item entry
	//=====================================================================
	public void RegisterAcquiredTrap(string item, int num)
	{
		if (acquiredTraps.ContainsKey(item)) 
		{ 
			acquiredTraps[item] += num; 
		}
		else 
		{ 
			acquiredTraps.Add(item, num); 
		}
	}
	
	//=====================================================================
	// Build map using tile prefabs specified
	//=====================================================================
	public void GenerateTiles()
	{
		// Create chunkList if not already created
		if (chunkList == null) 
		{ 
			// Clearing placed chunks makes overlap checks start fresh for this build.
			chunkList = new ArrayList(); 
		} 
		else 
		{
			 chunkList.Clear();
		}
		
		// An empty list is needed because AddTile inserts at row * colNum + col. Filling in
		// row-major order makes each insert index equal the list length, so every insert appends.
		tilesSingle = new List<GameObject>(rowNum * colNum);
		
		TileRandomizer randomizer = GetComponent<TileRandomizer>();
		
		// Generate all tiles by row-major
		for (int i = 0; i < rowNum; i++)
		{
			for (int j = 0; j < colNum; j++)
			{
				// Row 0 always gets the empty tile prefab; every lower row gets a randomized tile.
				GameObject prefab = emptyTilePrefab;
				
				if (i > 0) 
				{
					prefab = randomizer.GetNextTile(0);
				}
				AddTile(prefab, i, j);
			}
		}
		
		// Areas and chunks are stamped here only when manualChunks is set, the reverse of Start.
		if (manualChunks)
		{
			GenerateAreas();
			GenerateChunks();
		}
	}
	
	//=====================================================================
	// Add an extra row to the map
	//=====================================================================
	public void AddRow(TileDirection direction) 
	{ 
		// rowNum grows first, so the south row index is the new last row.
		rowNum += 1;
		
		int row = -1;
		if (direction == TileDirection.TILE_NORTH) 
		{ 
			row = 0;
			// Moving startPos up one interval puts the new row 0 above the old one without moving
			// existing tiles. Their names and Row values stay stale until RefreshTileInfo runs.
			startPos += new Vector2(0, interval.y); 
		}
		else if (direction == TileDirection.TILE_SOUTH) 
		{ 
			row = rowNum - 1;
		}
		
		for (int j = 0; j < colNum; j++) 
		{ 
			// For north, inserting at indexes 0 to colNum - 1 pushes the old tiles one row down in
			// the flat list; for south, the inserts append.
			AddTile(emptyTilePrefab, row, j); 
		}
	}
	
	//=====================================================================
	// Add an extra column to the map
	//=====================================================================
	public void AddCol(TileDirection direction) 
	{ 
		// colNum grows before inserting so AddTile's index uses the new width. With 3 columns
		// becoming 4, west inserts land at 0, 4 and 8, each one at the start of an old row already
		// shifted by the earlier inserts.
		colNum += 1;
		
		int col = -1;
		if (direction == TileDirection.TILE_WEST) 
		{ 
			col = 0;
			// For west, startPos moves left one interval so the new column 0 sits left of the old
			// one.
			startPos -= new Vector2(interval.x, 0); 
		}
		else if (direction == TileDirection.TILE_EAST) 
		{ 
			col = colNum - 1;
		}
		
		for (int i = 0; i < rowNum; i++) 
		{ 
			AddTile(emptyTilePrefab, i, col); 
		}
	}
	
	//=====================================================================
	// Refresh rows and cols of tiles in the tilesSingle list
	//=====================================================================
	public void RefreshTileInfo()
	{
		for (int i = 0; i < rowNum; i++)
		{
			for (int j = 0; j < colNum; j++)
			{
				// Rewrites each tile's name, Row, Col and depth from its list position, matching
				// what AddTile would give.
				StrataTile tile = tilesSingle[i * colNum + j].GetComponent<StrataTile>();
				tile.gameObject.name = "Tile_" + i.ToString() + "_" + j.ToString();
				tile.Row = i;
				tile.Col = j;
				Vector3 position = tile.transform.position;
				position.z = Constants.TILE_ZPOS;
				// Each row adds 0.001 and each column subtracts 0.00001, so tile (2,3) sits at
				// TILE_ZPOS + 0.002 - 0.00003. With fewer than 100 columns, the column shift never
				// reaches one row step.
				position.z += tile.Row * 0.001f;
				position.z -= tile.Col * 0.00001f;
				tile.transform.position = position;
			}
		}
	}
	
	//=====================================================================
	// Replace the side and bottom edges of the board with edge tiles
	//=====================================================================
	private void FillEdges() 
	{ 
		TileRandomizer randomizer = GetComponent<TileRandomizer>();
		
		for (int i = 0; i < rowNum; i++) 
		{ 
			// The left and right columns, then the bottom row, get edge tiles; the two bottom
			// corners are replaced twice.
			ReplaceTile(randomizer.GetNextTile(Constants.EDGE_TILE_MODIFIER), i, 0);
			ReplaceTile(randomizer.GetNextTile(Constants.EDGE_TILE_MODIFIER), i, colNum - 1);
		} 
		
		for (int i = 0; i < colNum; i++) 
		{ 
			ReplaceTile(randomizer.GetNextTile(Constants.EDGE_TILE_MODIFIER), rowNum - 1, i);
		} 
	}
	
	//=====================================================================
	// Add a tile
	// Parameters: tilePrefab- tile to add
	//			   row, col- position of tile to add
	// Postconditions: Tile added to current tile list
	//=====================================================================
	public void AddTile(GameObject tilePrefab, int row, int col, int modifier = 0)
	{
		// Get the index of the tile to add
		int index = row * colNum + col;
		
		// A non-null prefab is inserted, shifting later entries. A null prefab overwrites an
		// existing slot with null, so that index must already exist.
		if (tilePrefab != null)
		{
			float positionX = startPos.x + col * interval.x;
			float positionY = startPos.y - row * interval.y;
			float positionZ = Constants.TILE_ZPOS;
			
			// Correct layering
			positionZ += row * 0.001f;
			
			// Keep column tile layering below row tile layering
			positionZ -= col * 0.00001f;
			
			Vector3 position = new Vector3(positionX, positionY, positionZ);
			GameObject newTile = Instantiate(tilePrefab, position, Quaternion.identity) as GameObject;
			newTile.name = "Tile_" + row.ToString() + "_" + col.ToString();
			newTile.transform.parent = this.transform;
			StrataTile newStrataTile = newTile.GetComponent<StrataTile>();
			newStrataTile.Row = row;
			newStrataTile.Col = col;
			
			tilesSingle.Insert(index, newTile);
			
			// The grid array exists only after Start; in the editor, only the list is updated.
			if (tiles != null)
			{
				tiles[row][col] = newStrataTile;
			}
		}
		else
		{
			tilesSingle[index] = null;
		}
	}

	//=====================================================================
	// Construct the list of tiles in a 2d array indexed by rows and
	// columns
	//=====================================================================
	private void Construct2dArray()
	{
		// Requires tilesSingle to hold rowNum * colNum tiles in row-major order; entry i * colNum
		// + j becomes tiles[i][j].
		tiles = new StrataTile[rowNum][];
		for (int i = 0; i < rowNum; i++) 
		{ 
			tiles[i] = new StrataTile[colNum];
			for (int j = 0; j < colNum; j++) 
			{ 
				int index = (i * colNum + j);
				tiles[i][j] = tilesSingle[index].GetComponent<StrataTile>();
			}
		} 
	}
	
	//=====================================================================
	// Update tile adjacency lists
	//=====================================================================
	public void UpdateTileAdjacency()
	{
		// After creating the map, add adjacent tiles to each tile
		for (int i = 0; i < rowNum; i++)
		{
			for (int j = 0; j < colNum; j++)
			{
				SetAdjacentTiles(i, j);
			}
		}
	}
	
	//=====================================================================
	// Set adjacent tiles of tile at given position
	//=====================================================================
	public void SetAdjacentTiles(int row, int col) 
	{ 
		// Each bounds check skips a missing neighbour, so a corner tile gets two links, an edge
		// tile three and every other tile four.
		StrataTile thisTile = tiles[row][col];
		
		// Prevent going off map
		if (row > 0) 
		{
			thisTile.AddAdjacentTile(tiles[row - 1][col], TileDirection.TILE_NORTH);
		}
		if (row < rowNum - 1)
		{
			thisTile.AddAdjacentTile(tiles[row + 1][col], TileDirection.TILE_SOUTH);
		}
		if (col > 0)
		{
			thisTile.AddAdjacentTile(tiles[row][col - 1], TileDirection.TILE_WEST);
		}
		if (col < colNum - 1)
		{
			thisTile.AddAdjacentTile(tiles[row][col + 1], TileDirection.TILE_EAST);
		}
	}
	
	//=====================================================================
	// Building strata
	//=====================================================================
	private void GenerateChunks()
	{
		// Return from call if sectors not specified
		if (sectorHeight == 0 || sectorWidth == 0)
		{
			return;
		}
		
		// Calculate maximum number of chunks
		int horzSectors = (colNum / sectorWidth) + ((colNum % sectorWidth) > 0 ? 1 : 0);
		int vertSectors = (rowNum / sectorHeight) + ((rowNum % sectorHeight) > 0 ? 1 : 0);
		int maxChunks = horzSectors * vertSectors;
		ArrayList sectorList = new ArrayList();
		
		// Iterate through each chunk type
		for (int i = 0; i < chunks.Length; i++) 
		{ 
			int num = 1; 
			// A chunk type with no matching chunkNum entry is placed once.
			if (i < chunkNum.Length) 
			{ 
				num = chunkNum[i]; 
			}
			
			// Iterate through each chunk instance
			for (int j = 0; j < num; j++) 
			{ 				
				// Refill sector list in case chunks > sector number
				if (sectorList.Count == 0) 
				{ 
					// Sectors are drawn without replacement, and the pool refills only when empty,
					// so every sector is used once before any is used again.
					for (int x = 0; x < maxChunks; x++) 
					{ 
						sectorList.Add(x); 
					} 
				}
				
				// Get randomized sector spot
				int randomIndex = Random.Range(0, sectorList.Count);
				int sectorNumber = (int)sectorList[randomIndex];
				sectorList.RemoveAt(randomIndex);
				
				// Sector numbers run row-major. In the 3-by-2 example, sector 5 starts at row 4,
				// column 8, and colSec clamps its end to 10, leaving columns 8 and 9.
				int sectorRow = (sectorNumber / horzSectors) * sectorHeight;
				int sectorCol = (sectorNumber % horzSectors) * sectorWidth;
				
				StrataChunk currChunk = chunks[i];
				int rowSec = ((sectorRow + sectorHeight) > rowNum) ? rowNum : (sectorRow + sectorHeight);
				int colSec = ((sectorCol + sectorWidth) > colNum) ? colNum : (sectorCol + sectorWidth);
				
				bool success = false;
				int count = 0;
				
				Debug.Log("===========================================");
				Debug.Log ("Sector: " + sectorNumber.ToString() + " Chunk: " + i.ToString());
				Debug.Log ("Row Start: " + sectorRow.ToString() + " Row End: " + rowSec.ToString());
				Debug.Log ("Col Start: " + sectorCol.ToString() + " Row End: " + colSec.ToString());
				
				do 
				{ 
					// Random.Range with ints excludes its upper bound, so the anchor lies inside
					// the sector, though the chunk itself may extend past it.
					int row = Random.Range(sectorRow, rowSec);
					int col = Random.Range(sectorCol, colSec);
					
					// With a ChunkRandomizer, a fresh variant is drawn on every attempt.
					ChunkRandomizer randomizer = currChunk.GetComponent<ChunkRandomizer>();
					StrataChunk realChunk = null;
					
					if (randomizer)
					{
						realChunk = randomizer.GetNextChunk(0).GetComponent<StrataChunk>();
					}
					else
					{
						realChunk = currChunk;
					}
					
					// After GUESS_CHECK_NUM failed attempts, this copy is skipped without error.
					success = ApplyChunk(realChunk, row, col, fitChunk);
					++count;
					
					if (success)
					{ 
						Debug.Log ("Chosen Row: " + row.ToString() + " Chosen Column: " + col.ToString());
					}
				} while (!success && count < Constants.GUESS_CHECK_NUM);
				
				Debug.Log ("+++++++++++++++++++++++++++++++");
			} 
		}
	}
	
	//=====================================================================
	// Generate all area chunks
	//=====================================================================
	private void GenerateAreas() 
	{ 
		foreach (StrataArea area in areas) 
		{ 
			// The variant is chosen once per area, before the retries, unlike in GenerateChunks.
			ChunkRandomizer randomizer = area.Chunk.GetComponent<ChunkRandomizer>();
			StrataChunk realChunk = null;
			
			if (randomizer)
			{
				realChunk = randomizer.GetNextChunk(0).GetComponent<StrataChunk>();
			}
			else
			{
				realChunk = area.Chunk;
			}
			
			bool success = false;
			int count = 0;
			do 
			{ 
				// Adding one makes MaxRow and MaxCol inclusive bounds for the anchor.
				int row = Random.Range(area.MinRow, area.MaxRow + 1);
				int col = Random.Range(area.MinCol, area.MaxCol + 1);
				// Fitting follows fitArea. An area that fails GUESS_CHECK_NUM times is left out.
				success = ApplyChunk(realChunk, row, col, fitArea);
				++count;
			} while (!success && count < Constants.GUESS_CHECK_NUM);
		} 
	}
	
	//=====================================================================
	// Apply a chunk onto its final position in the strata
	//=====================================================================
	private bool ApplyChunk(StrataChunk chunk, int row, int col, bool fitChunk = false, bool ignorePlacements = false)
	{
		// Construct chunk data object
		ChunkData data = new ChunkData(row, col, chunk.RowNum, chunk.ColNum);
		
		StrataDecoHandler decoHandler = null;
		// An optional child named DECO_PARENT_NAME supplies a decoration to copy onto the placed
		// tiles.
		if (chunk.transform.Find(Constants.DECO_PARENT_NAME))
		{
			decoHandler = chunk.transform.Find(Constants.DECO_PARENT_NAME).GetComponent<StrataDecoHandler>();
		}
		
		// Optionally place chunk and stop if not enough room
		if (!ignorePlacements) 
		{ 
			// PlaceChunk may shift the anchor, or return null on overlap; with ignorePlacements,
			// neither happens.
			data = PlaceChunk(data, fitChunk); 
		}
		if (data == null) 
		{ 
			return false; 
		}
		
		// Process the boundaries of the given chunk
		int maxRow = ((data.row + data.rowNum) < rowNum - 1) ? (data.row + data.rowNum) : rowNum - 1;
		int maxCol = ((data.col + data.colNum) < colNum - 1) ? (data.col + data.colNum) : colNum - 1;
		
		// Replace affected tiles
		for (int i = data.row; i < maxRow; i++) 
		{ 
			for (int j = data.col; j < maxCol; j++)
			{
				GameObject tilePrefab = chunk.GetTile(i - data.row, j - data.col);
				ReplaceTile(tilePrefab, i, j, 0, true);
				
				// A copy of the decoration is spawned at each placed tile whose prefab's
				// StrataTile is the handler's reference tile. The copy is then retargeted at the
				// new world tile.
				if (decoHandler && decoHandler.RefTile == tilePrefab.GetComponent<StrataTile>())
				{
					GameObject decoPiece = Instantiate(decoHandler.gameObject, 
					                                   GetTile(i, j).GetWorldPos(), 
					                                   Quaternion.identity) as GameObject;
					decoPiece.GetComponent<StrataDecoHandler>().RefTile = GetTile(i, j);
				}
			} 
		}
		
		// Recording the placed bounds lets later PlaceChunk calls reject overlaps.
		chunkList.Add(data);
		return true;
	}
	
	//=====================================================================
	// Check if chunk to be placed conflicts with previously placed chunks
	// Returns: Same chunk data if no conflict, otherwise a failure
	//=====================================================================
	private ChunkData PlaceChunk(ChunkData newChunk, bool fitChunk) 
	{ 
		bool overlap = false;
		
		// Cut the chunk to fit into strata grid - only when specified for fitting chunks
		if (fitChunk)
		{
			// Example: with rowNum 20, a 5-row chunk anchored at row 17 ends past row 19, so it
			// moves to 20 - 5 - 2 = 13. If the result would fall below 1, the anchor stays as it
			// was.
			if (newChunk.row + newChunk.rowNum > rowNum - 1)
			{
				// '- 2' to account for the edge tiles
				int newRow = rowNum - newChunk.rowNum - 2;
				
				if (newRow >= 1) 
				{ 
					newChunk.row = newRow;
				} 
			}
			// Anchors above row 1 or left of column 1 are pushed to 1 when the chunk fits the
			// grid, keeping it clear of row 0 and column 0.
			if (newChunk.row < 1 && newChunk.rowNum <= rowNum)
			{
				newChunk.row = 1;
			}
			if (newChunk.col + newChunk.colNum > colNum - 1)
			{
				int newCol = colNum - newChunk.colNum - 2;
				if (newCol >= 1)
				{
					newChunk.col = newCol;
				}
			}
			if (newChunk.col < 1 && newChunk.colNum <= colNum)
			{
				newChunk.col = 1;
			}
		}
		
		// Check whether chunk to be placed will overlap another chunk
		foreach (ChunkData placedChunk in chunkList) 
		{ 
			// The first overlap with any placed chunk ends the check. The possibly shifted data is
			// returned only when nothing overlaps.
			overlap = newChunk.IsOverlap(placedChunk);
			if (overlap) { break; }
		}
		
		// Failure if overlap is true
		return overlap ? null : newChunk;
	}
	
	private ChunkData MoveChunk(ChunkData newChunk, ChunkData placedChunk) 
	{ 
		if (placedChunk.row <= newChunk.row + newChunk.rowNum && placedChunk.row + placedChunk.rowNum >= newChunk.row) 
		{ 
			newChunk.row = placedChunk.row + placedChunk.rowNum;
		}
		if (placedChunk.col <= newChunk.col + newChunk.colNum && placedChunk.col + placedChunk.colNum >= newChunk.col) 
		{ 
			newChunk.col = placedChunk.col - newChunk.colNum;
		}
		
		return newChunk;
	}
	
	//=====================================================================
	// Replace tile at given position with new tile
	//=====================================================================
	public void ReplaceTile(GameObject tilePrefab, int row, int col, int modifier = 0, bool instantiate = true)
	{
		// Positions outside the grid are ignored without error.
		if (row >= rowNum || row < 0 || col >= colNum || col < 0)
		{
			return;
		}
		
		// Outside manualChunks, a prefab carrying a TileRandomizer is swapped for the variant it
		// picks with the given modifier.
		if (!manualChunks)
		{
			TileRandomizer randomizer = tilePrefab.GetComponent<TileRandomizer>();
			if (randomizer != null)
			{
				tilePrefab = randomizer.GetNextTile(modifier);
			}
		}
		
		// Get the index of the tile to replace
		int index = row * colNum + col;
		
		GameObject oldTile = tilesSingle[index];
		
		GameObject newTile = tilePrefab;
		// With instantiate false, the given object itself becomes the tile at this position.
		if (instantiate)
		{
			newTile = Instantiate(tilePrefab, oldTile.transform.position, Quaternion.identity) as GameObject;
		}
		
		// The replacement takes over the old tile's name and parent, and when instantiated also
		// its position, so the hierarchy looks unchanged.
		newTile.name = oldTile.name;
		newTile.transform.parent = oldTile.transform.parent;
		
		StrataTile newStrataTile = newTile.GetComponent<StrataTile>();
		
		// Without a StrataTile component, the slot keeps the old tile.
		if (newStrataTile == null)
		{
			return;
		}
		
		newStrataTile.Row = row;
		newStrataTile.Col = col;
		
		tilesSingle[index] = newTile;
		
		// The array slot is updated only once the array exists and already holds a tile.
		if (tiles != null && tiles[row][col] != null)
		{
			tiles[row][col] = tilesSingle[index].GetComponent<StrataTile>();
		}
		
		// Destroy cannot be used in edit mode, so replacement at editor time destroys the old tile
		// immediately.
		if (Application.isEditor && !Application.isPlaying)
		{
			DestroyImmediate(oldTile);
		}
		else
		{ 
			Destroy(oldTile);
		}
	}
	
	//=====================================================================
	// Get tile of given position
	//=====================================================================
	public StrataTile GetTile(int row, int col) 
	{ 
		// Uses the array when it is built and filled at that spot, otherwise the flat list, so
		// this also works in the editor before Start.
		if (tiles != null && tiles[row][col] != null) 
		{ 
			return tiles[row][col]; 
		} 
		
		int index = row * colNum + col;
		return tilesSingle[index].GetComponent<StrataTile>();
	}

	//=====================================================================
	// Get the starting tile for Digger
	//=====================================================================
	public StrataTile GetStartTile() 
	{ 
		if (startTile != null) 
		{ 
			return startTile; 
		} 
		
		// Returns the first top-row tile, left to right, that is empty and has a solid tile below
		// it; returns null when there is none. This relies on adjacency from UpdateTileAdjacency.
		for (int j = 0; j < colNum; j++) 
		{ 
			StrataTile currTile = tiles[0][j].GetAdjacentTile(TileDirection.TILE_SOUTH);
			
			// Check empty tiles adjacent to solid tiles
			if (tiles[0][j].TilePower == 0 && currTile.TilePower > 0) 
			{ 
				return tiles[0][j]; 
			} 
		}
		
		return null;
	}
	
	//=====================================================================
	// Get the tiles needed to reach end tile, moving horizontally first
	// and then vertically
	//=====================================================================
	public void GetPath(Digger digger, ArrayList movePath, StrataTile startTile, StrataTile endTile, bool mark = false)
	{
		// The starting tile is marked only when the caller asks. Every tile stepped onto afterward
		// is marked by the recursive calls.
		if (mark) 
		{ 
			startTile.AddMarker(digger.gameObject); 
		}
		
		// Identical start and end tiles add nothing to the path.
		if (startTile.Row == endTile.Row && startTile.Col == endTile.Col) 
		{ 
			return; 
		}
		
		// Columns are closed first, then rows. From (2,1) to (4,3) the path is east to (2,2), east
		// to (2,3), south to (3,3), then south to (4,3): four entries. Recursion depth equals the
		// step count, and each step needs the neighbour link from SetAdjacentTiles.
		if (startTile.Col < endTile.Col) 
		{ 
			StrataTile eastTile = startTile.GetAdjacentTile(TileDirection.TILE_EAST);
			movePath.Add(new PathData(eastTile, TileDirection.TILE_EAST));
			GetPath(digger, movePath, eastTile, endTile, true); 
		} 
		else if (startTile.Col > endTile.Col)
		{ 
			StrataTile westTile = startTile.GetAdjacentTile(TileDirection.TILE_WEST);
			movePath.Add(new PathData(westTile, TileDirection.TILE_WEST));
			GetPath(digger, movePath, westTile, endTile, true); 
		} 
		else if (startTile.Row < endTile.Row)
		{
			StrataTile southTile = startTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
			movePath.Add(new PathData(southTile, TileDirection.TILE_SOUTH));
			GetPath(digger, movePath, southTile, endTile, true); 
		} 
		else if (startTile.Row > endTile.Row) 
		{ 
			StrataTile northTile = startTile.GetAdjacentTile(TileDirection.TILE_NORTH);
			movePath.Add(new PathData(northTile, TileDirection.TILE_NORTH));
			GetPath(digger, movePath, northTile, endTile, true); 
		}
	}
	
	//=====================================================================
	// Cache found treasure acquires
	//=====================================================================
	public void AddAcquiredTreasure(StrataTile tile, TileTreasure treasure)
	{
		// Stores the first treasure parameter as the item name, along with the tile position and
		// current scene, so RemoveAcquiredTreasures can find the tile again later.
		TreasureData data = new TreasureData();
		data.sceneName = GameManager.Instance.CurrentStrata.SceneName;
		data.itemName = treasure.ParamList[0];
		data.row = tile.Row;
		data.col = tile.Col;
		
		atLocal.Add(data);
	}
	
	//=====================================================================
	// Copy treasures found data to workspace
	//=====================================================================
	public void CopyAcquiredTreasures()
	{
		// atLocal is not cleared here, so each call appends all its entries again.
		foreach (TreasureData data in atLocal) 
		{ 
			acquiredTreasures.Add(data); 
		} 
	}
	
	//=====================================================================
	// Save completed strata info
	//=====================================================================
	public static void SaveCompletedStrata()
	{
		// Being static, this reads the level through GameManager; meta levels record nothing.
		if (Singleton<GameManager>.Instance.CurrentStrata.metaLevel)
		{
			return;
		}
		
		if (completedStrata == null)
		{ 
			completedStrata = new Dictionary<string, StrataStats>(); 
		} 

		Strata strata = Singleton<GameManager>.Instance.CurrentStrata;
		
		StrataStats data = new StrataStats();
		data.sceneName = strata.SceneName;
		// Only treasures the item factory knows count as found.
		data.treasureFound = GetAcquiredTreasures(true).Count;
		data.treasureNum = strata.TotalFTNum;
		data.questComplete = 0;

		GameQuest[] quests = strata.Quests;
		data.questNum = quests.Length;

		foreach (GameQuest quest in quests)
		{
			if (quest.IsResolved())
			{
				data.questComplete += 1;
			}
		}

		// An existing record keeps the best of old and new: if 3 treasures were found before and 2
		// now, 3 is kept. treasureNum and questNum take the current values.
		if (completedStrata.ContainsKey(strata.SceneName))
		{
			StrataStats prevData = completedStrata[strata.SceneName];
			data.treasureFound = data.treasureFound > prevData.treasureFound ? data.treasureFound : prevData.treasureFound;
			data.questComplete = data.questComplete > prevData.questComplete ? data.questComplete : prevData.questComplete;
			completedStrata[strata.SceneName] = data;
		}
		else
		{
			completedStrata.Add(strata.SceneName, data);
		}
	}

	//=====================================================================
	// Get acquired treasures of the current strata, optionally only those
	// known to the item factory
	//=====================================================================
	public static List<TreasureData> GetAcquiredTreasures(bool checkFactory)
	{
		List<TreasureData> validTreasures = new List<TreasureData>();
		
		foreach (TreasureData data in acquiredTreasures) 
		{ 
			// Records from other scenes are skipped. With checkFactory set, so are items the
			// factory does not know.
			if (data.sceneName != Singleton<GameManager>.Instance.CurrentStrata.SceneName)
			{
				continue;
			}

			if (checkFactory) 
			{ 
				if (Singleton<GameManager>.Instance.InvFactory.ItemExists(data.itemName)) 
				{
					validTreasures.Add(data); 
				} 
			} 
			else 
			{ 
				validTreasures.Add(data); 
			} 
		}
		
		return validTreasures;
	}

	public void UpdateItemAchievements()
	{
		// Posts each pending item count. After RemoveAcquiredItems clears the dictionary, this
		// posts nothing.
		foreach (KeyValuePair<string, int> pair in acquiredItems) 
		{
			AchievementManager.PostItemProgress(pair.Key, pair.Value); 
		}
	}
	
	#endregion
}
