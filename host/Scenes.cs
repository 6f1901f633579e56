using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the scenes the host runs, the way Unity loads a scene: objects are made inactive, their
/// fields set, and then switched on, the Strata first. A layout row is one character a tile.
/// </summary>
public static class Scenes
{
	public const string STAGE = "ModLevel1";
	public const string QUEST_STAGE = "ModLevel2";
	public const string GENERATED_STAGE = "ModLevel3";
	public const string META = "MetaLevel1";
	public const string FLUSHER = "SceneFlusher";

	// '.' open, '#' dirt, '%' rock, '=' edge, 'T' treasure, 'P' portal to the hub, 'M' open with a monster,
	// 'J' open with a monster that drops a power-up; the other letters are the treasures below.
	public static readonly string[] StageLayout = {
		".......P",
		"###T#KL#",
		"########",
		"#%...%##",
		"#%M..%##",
		"#%%%%%##",
		"########",
		"========",
	};

	// The quest stage has its Star Ore on the top row, in the way to the portal, and the other
	// treasures under it, around a monster shut in beneath the Star Ore.
	public static readonly string[] QuestLayout = {
		"....T..P",
		"#UBDJEX#",
		"#RA#####",
		"########",
		"#%M..%##",
		"#%%%%%##",
		"########",
		"========",
	};

	// The generated stage: '?' is rolled by the Strata's TileRandomizer, as the level editor lays out
	// a base grid. The hazard area goes under the top row at (1,1), and two pockets in random sectors.
	public static readonly string[] GeneratedLayout = {
		"..........M=",
		"????????????",
		"????????????",
		"????????????",
		"????????????",
		"????????????",
		"????????????",
		"????????????",
		"????????????",
		"????????????",
		"????????????",
		"============",
	};

	// A treasure tile's command and its parameters.
	private static readonly Dictionary<char, string[]> treasures = new Dictionary<char, string[]> {
		{ 'R', new[] { "Add Random Inventory", "Fossil", "0", "Osirium", "50", "100" } },
		{ 'A', new[] { "Add Inventory", "Amulet", "1" } },
		{ 'D', new[] { "Modify Digger", "Dig Power", "19", "19", "20", "20" } },
		{ 'E', new[] { "Modify Digger", "Energy", "5", "5" } },
		{ 'X', new[] { "Modify Digger", "Max Energy", "10", "10" } },
		{ 'B', new[] { "Add Trap", "Land Mine", "BOMB", "2" } },
		{ 'U', new[] { "Unlock Strata", "Strata 3" } },
		{ 'K', new[] { "Add Trap", "Spikes", "SPIKE", "2" } },
		{ 'L', new[] { "Add Trap", "Rock Drop", "CAVE_IN", "1" } },
	};

	// The hub's forge stands in a dip, where its tutorial steps lead.
	public static readonly string[] MetaLayout = {
		"........................",
		"################...#####",
		"========================",
	};

	public static void Register()
	{
		Engine.RegisterScene(STAGE, BuildStage);
		Engine.RegisterScene(QUEST_STAGE, BuildQuestStage);
		Engine.RegisterScene(GENERATED_STAGE, BuildGeneratedStage);
		Engine.RegisterScene(META, BuildMeta);
		Engine.RegisterScene(FLUSHER, () => new GameObject("SceneFlusher").AddComponent<SceneFlusher>());
	}

	private static readonly Dictionary<char, string> tilePrefabs = new Dictionary<char, string> {
		{ '.', "Empty" }, { '#', "Dirt" }, { '%', "Rock" }, { '=', "Edge" }, { 'T', "Treasure" }, { 'P', "PortalTileNew" }, { 'M', "Empty" },
		{ 'J', "Empty" },
	};

	private static void BuildStage()
	{
		GameObject root = BuildStrata(StageLayout, false, 3f, "Cave");
		root.SetActive(true);
	}

	// A stage with three quests: find a Star Ore, for 20 coins; defeat a monster, for a random
	// find; dig 2 rows down and 3 columns across, to unlock the next stage.
	private static void BuildQuestStage()
	{
		GameObject root = BuildStrata(QuestLayout, false, 3f, "Cave");
		FindQuest find = Quest<FindQuest>(root, "Add Inventory", "Coins", "20");
		find.itemNum = 1;
		find.itemName = "Star Ore";
		find.iconSprite = "Star Ore";
		KillQuest kill = Quest<KillQuest>(root, "Add Random Inventory", "Fossil", "0", "Osirium", "50", "100");
		Set(kill, "killNum", 1);
		TravelQuest travel = Quest<TravelQuest>(root, "Unlock Strata", "Strata 4");
		travel.rowNum = 2;
		travel.colNum = 3;
		Set(root.GetComponent<Strata>(), "quests", new GameQuest[] { find, kill, travel });
		root.SetActive(true);
	}

	// Under the Strata, a quest wakes after it, as its Awake needs; its reward is a treasure beside it.
	private static T Quest<T>(GameObject root, string command, params string[] parameters) where T : GameQuest
	{
		GameObject quest = new GameObject(typeof(T).Name);
		quest.transform.parent = root.transform;
		TileTreasure reward = quest.AddComponent<TileTreasure>();
		Set(reward, "commandName", command);
		Set(reward, "paramList", parameters);
		return quest.AddComponent<T>();
	}

	// The boulder rests on the top row and rolls east, onto the monster and into the edge, once the
	// digger walks onto the tile before it.
	private static void BuildGeneratedStage()
	{
		GameObject root = BuildStrata(GeneratedLayout, false, 3f, "Cave");
		Strata strata = root.GetComponent<Strata>();
		StrataArea area = new GameObject("HazardArea").AddComponent<StrataArea>();
		area.transform.parent = root.transform;
		area.MinRow = area.MaxRow = 1;
		area.MinCol = area.MaxCol = 1;
		area.Chunk = Load("Chunks/HazardArea").GetComponent<StrataChunk>();
		Set(strata, "areas", new[] { area });
		Set(strata, "chunks", new[] { Load("Chunks/Pocket").GetComponent<StrataChunk>() });
		Set(strata, "chunkNum", new[] { 2 });
		strata.sectorWidth = 4;
		strata.sectorHeight = 4;
		strata.fitArea = true;
		strata.fitChunk = true;

		TileBoulder boulder = ((GameObject)Object.Instantiate(Load("Strata-Atlantis/Boulder"), root.transform)).GetComponent<TileBoulder>();
		boulder.currentTile = strata.GetTile(0, 8);
		boulder.trigger = strata.GetTile(0, 7);
		boulder.transform.position = boulder.currentTile.transform.position;
		root.SetActive(true);
	}

	private static void BuildMeta()
	{
		GameObject root = BuildStrata(MetaLayout, true, 3f, "Home");
		root.GetComponent<Strata>().tutorial = true;
		GameObject home = Structure("Home", 2);
		home.tag = "Home";
		home.AddComponent<SellStructure>();
		GameObject forge = Structure("Forge", 16, 1);
		forge.AddComponent<UpgradeStructure>().structName = "Forge";
		GameObject rating = Structure("Rating", 10);
		rating.AddComponent<RatingTrigger>().talkOffset = new Vector3(0f, 0.2f, 0f);
		GameObject head = Structure("MetaProjectoHead", 13);
		head.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator anim = head.AddComponent<tk2dSpriteAnimator>();
		anim.clips.Add(new tk2dSpriteAnimationClip { name = "Idle" });
		anim.clips.Add(new tk2dSpriteAnimationClip { name = "Talk" });
		DialogueTrigger talk = head.AddComponent<DialogueTrigger>();
		talk.title = "UI_TALK";
		talk.messages = new List<string> { "Welcome back." };
		head.AddComponent<StrataDialogue>();
		head.AddComponent<IdleAnimPlayer>();
		GameObject exit = Structure("ExitPortal", 22);
		ExitPortalStructure portal = exit.AddComponent<ExitPortalStructure>();
		portal.panelPrefab = Load("HUD/PortalPanel");
		portal.title = "Strata 2";
		portal.content = "Find the Star Ore and what lies under it.";
		portal.targetScene = QUEST_STAGE;
		root.SetActive(true);
		foreach(GameObject structure in new[] { home, forge, rating, head, exit })
			structure.SetActive(true);
	}

	// A structure is an inactive object over a tile with a trigger box, switched on with the scene.
	private static GameObject Structure(string name, int col, int row = 0)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = new Vector3(col * Constants.DEFAULT_INTERVAL.x, -row * Constants.DEFAULT_INTERVAL.x, 0f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(0.4f, 0.4f, 20f);
		return go;
	}

	private static GameObject BuildStrata(string[] layout, bool meta, float zoom, string bgm)
	{
		GameObject root = new GameObject("Strata");
		root.SetActive(false);
		Strata strata = root.AddComponent<Strata>();
		int rows = layout.Length, cols = layout[0].Length;
		TileRandomizer randomizer = root.GetComponent<TileRandomizer>();
		randomizer.tiles = new[] { Load("Tiles/Dirt"), Load("Tiles/Rock"), Load("Tiles/Edge") };
		randomizer.weights = new[] { 3, 1, 0 };

		List<GameObject> tiles = new List<GameObject>();
		for(int row = 0; row < rows; row++)
			for(int col = 0; col < cols; col++)
			{
				char c = layout[row][col];
				GameObject prefab = c == '?' ? randomizer.GetNextTile(0) : Load("Tiles/" + (treasures.ContainsKey(c) ? "Treasure" : tilePrefabs[c]));
				GameObject tile = (GameObject)Object.Instantiate(prefab, root.transform);
				tile.name = "Tile_" + row + "_" + col;
				tile.transform.position = new Vector3(col * Constants.DEFAULT_INTERVAL.x, -row * Constants.DEFAULT_INTERVAL.x,
					Constants.TILE_ZPOS + row * 0.001f - col * 0.00001f);
				StrataTile st = tile.GetComponent<StrataTile>();
				st.Row = row;
				st.Col = col;
				if(c == 'M')
					Set(st, "occupant", Load("Monsters/Goblin"));
				if(c == 'J')
					Set(st, "occupant", Load("Monsters/Jellyfish"));
				if(treasures.ContainsKey(c))
				{
					Set(tile.GetComponent<TileTreasure>(), "commandName", treasures[c][0]);
					Set(tile.GetComponent<TileTreasure>(), "paramList", treasures[c].Skip(1).ToArray());
				}
				tiles.Add(tile);
			}

		Set(strata, "rowNum", rows);
		Set(strata, "colNum", cols);
		Set(strata, "darkness", 2);
		Set(strata, "chunks", new StrataChunk[0]);
		Set(strata, "chunkNum", new int[0]);
		Set(strata, "areas", new StrataArea[0]);
		Set(strata, "quests", new GameQuest[0]);
		Set(strata, "interval", new Vector2(Constants.DEFAULT_INTERVAL.x, Constants.DEFAULT_INTERVAL.x));
		Set(strata, "tilesSingle", tiles);
		strata.metaLevel = meta;
		strata.camZoom = zoom;
		strata.bgm = bgm;
		strata.emptyTilePrefab = Load("Tiles/Empty");
		return root;
	}

	private static GameObject Load(string path) { return (GameObject)Resources.Load("Prefabs/" + path); }

	// Serialized fields are private in the game's scripts, as Unity's scene loader sets them.
	private static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
