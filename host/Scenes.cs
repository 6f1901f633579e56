using System;
using System.Collections.Generic;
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
	public const string META = "MetaLevel1";
	public const string FLUSHER = "SceneFlusher";

	// '.' open, '#' dirt, '%' rock, '=' edge, 'T' treasure, 'P' portal to the hub, 'M' open with a monster.
	public static readonly string[] StageLayout = {
		".......P",
		"###T####",
		"########",
		"#%...%##",
		"#%M..%##",
		"#%%%%%##",
		"########",
		"========",
	};

	// The quest stage has its treasure on the top row, in the way to the portal.
	public static readonly string[] QuestLayout = {
		".....T.P",
		"########",
		"########",
		"########",
		"#%M..%##",
		"#%%%%%##",
		"########",
		"========",
	};

	public static readonly string[] MetaLayout = {
		"........................",
		"========================",
	};

	public static void Register()
	{
		Engine.RegisterScene(STAGE, BuildStage);
		Engine.RegisterScene(QUEST_STAGE, BuildQuestStage);
		Engine.RegisterScene(META, BuildMeta);
		Engine.RegisterScene(FLUSHER, () => new GameObject("SceneFlusher").AddComponent<SceneFlusher>());
	}

	private static readonly Dictionary<char, string> tilePrefabs = new Dictionary<char, string> {
		{ '.', "Empty" }, { '#', "Dirt" }, { '%', "Rock" }, { '=', "Edge" }, { 'T', "Treasure" }, { 'P', "PortalTileNew" }, { 'M', "Empty" },
	};

	private static void BuildStage()
	{
		GameObject root = BuildStrata(StageLayout, false, 3f, "Cave");
		root.SetActive(true);
	}

	// A stage with one quest: find a Star Ore, for 20 coins.
	private static void BuildQuestStage()
	{
		GameObject root = BuildStrata(QuestLayout, false, 3f, "Cave");
		// Under the Strata, the quest wakes after it, as its Awake needs.
		GameObject quest = new GameObject("Quest");
		quest.transform.parent = root.transform;
		FindQuest find = quest.AddComponent<FindQuest>();
		find.itemNum = 1;
		find.itemName = "Star Ore";
		find.iconSprite = "Star Ore";
		TileTreasure reward = quest.AddComponent<TileTreasure>();
		Set(reward, "commandName", "Add Inventory");
		Set(reward, "paramList", new[] { "Coins", "20" });
		Set(root.GetComponent<Strata>(), "quests", new GameQuest[] { find });
		root.SetActive(true);
	}

	private static void BuildMeta()
	{
		GameObject root = BuildStrata(MetaLayout, true, 3f, "Home");
		GameObject home = Structure("Home", 2);
		home.tag = "Home";
		home.AddComponent<SellStructure>();
		GameObject forge = Structure("Forge", 6);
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
		exit.AddComponent<ExitPortalStructure>().panelPrefab = Load("HUD/PortalPanel");
		root.SetActive(true);
		foreach(GameObject structure in new[] { home, forge, rating, head, exit })
			structure.SetActive(true);
	}

	// A structure is an inactive object over a top-row tile with a trigger box, switched on with the scene.
	private static GameObject Structure(string name, int col)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = new Vector3(col * Constants.DEFAULT_INTERVAL.x, 0f, 0f);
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
				GameObject tile = (GameObject)Object.Instantiate(Load("Tiles/" + tilePrefabs[c]), root.transform);
				tile.name = "Tile_" + row + "_" + col;
				tile.transform.position = new Vector3(col * Constants.DEFAULT_INTERVAL.x, -row * Constants.DEFAULT_INTERVAL.x,
					Constants.TILE_ZPOS + row * 0.001f - col * 0.00001f);
				StrataTile st = tile.GetComponent<StrataTile>();
				st.Row = row;
				st.Col = col;
				if(c == 'M')
					Set(st, "occupant", Load("Monsters/Goblin"));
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
