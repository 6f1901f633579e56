using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween;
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
	public const string OPENING = "OpeningScene";
	public const string TITLE = "TitleScreen";
	public const string BOSS_STAGE = "AtlanLevel10";
	public const string ENDING = "EndingScene";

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

	// The title screen's tutorial stage: the digger falls down a shaft from the top row to (13,6),
	// places its dynamite at (13,4), takes the Star Ores at (16,1) and (16,2) and the amulet at (16,8),
	// and leaves by the portal at (17,9) for the first stage.
	public static readonly string[] TitleLayout = {
		"######.###", "######.###", "######.###", "######.###", "######.###", "######.###", "######.###",
		"######.###", "######.###", "######.###", "######.###", "######.###", "######.###",
		"####...###",
		"##########",
		"#..#.#####",
		"#TT#...%A#",
		"#........P",
		"==========",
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
		Engine.RegisterScene(OPENING, BuildOpening);
		Engine.RegisterScene(TITLE, BuildTitle);
		Engine.RegisterScene(BOSS_STAGE, BuildBossStage);
		Engine.RegisterScene(ENDING, BuildEnding);
	}

	private static readonly Dictionary<char, string> tilePrefabs = new Dictionary<char, string> {
		{ '.', "Empty" }, { '#', "Dirt" }, { '%', "Rock" }, { '=', "Edge" }, { 'T', "Treasure" }, { 'P', "PortalTileNew" }, { 'M', "Empty" },
		{ 'J', "Empty" },
	};

	// The first stage's tutorial steps show the monster at (0,3).
	private static void BuildStage()
	{
		GameObject root = BuildStrata(StageLayout, false, 3f, "Cave");
		root.GetComponent<Strata>().tutorial = true;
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

	// The intro: a digger walks a scrolling strip of tiles to a Star Ore under a floating head. It has
	// its own strings and sounds, and no Strata.
	private static void BuildOpening()
	{
		// The strings wake first, as the intro reads them as it wakes.
		StringsFactory strings = ((GameObject)Object.Instantiate(Load("StringsFactory"))).GetComponent<StringsFactory>();
		GameObject root = new GameObject("Opening");
		root.SetActive(false);
		OpeningAnims opening = root.AddComponent<OpeningAnims>();
		opening.strFactory = strings;
		opening.sfxManager = Child(root, "SFX").AddComponent<SFXManager>();
		opening.skipButton = Button(root, "Skip");
		opening.cam = Child(root, "Camera").AddComponent<Camera>();
		opening.cam.gameObject.tag = "MainCamera";
		opening.camObj = opening.cam.transform;
		opening.dirLight = Child(root, "Light").AddComponent<Light>();
		opening.dirLight.type = LightType.Directional;
		opening.BGs = Child(root, "BGs");
		opening.tiles = Child(root, "Tiles");
		opening.fallTile = Child(opening.tiles, "FallTile");
		opening.fallSpr = opening.fallTile.AddComponent<tk2dSprite>();
		opening.tileStarOre = Child(root, "StarOre");
		opening.tileStarOre.AddComponent<tk2dSprite>();
		opening.digger = Child(root, "Digger");
		opening.diggerSpr = Animator(opening.digger, "Idle", "Look", "Walk", "Dig");
		opening.diggerExclam = Child(opening.digger, "Exclam");
		opening.exclam = opening.diggerExclam.AddComponent<tk2dSprite>();
		opening.diggerDrill = Child(root, "DiggerDrill");
		Animator(opening.diggerDrill, "LookUp", "FreeFall");
		opening.diggerDrill.SetActive(false);
		opening.floatHead = Child(root, "FloatHead");
		Animator(opening.floatHead, "Idle", "Talk");
		// The head bobs once it has floated into place.
		DecoAnims headBob = opening.floatHead.AddComponent<DecoAnims>();
		headBob.bobSpeed = 1f;
		headBob.bobY = 0.05f;
		headBob.bobEase = EaseType.EaseInOutSine;
		headBob.bobLoopNum = -1;
		headBob.bobLoop = LoopType.Yoyo;
		opening.bolt = Child(opening.floatHead, "Bolt").AddComponent<tk2dSprite>();
		opening.startedLabel = Child(root, "Started");
		opening.startedLabel.AddComponent<UILabel>();
		opening.startedLabel.SetActive(false);
		opening.continueLabel = Child(root, "Continue");
		opening.continueLabel.AddComponent<UILabel>();
		opening.continueLabel.SetActive(false);
		opening.thoughtsLabel = Child(root, "Thoughts");
		opening.thoughts = opening.thoughtsLabel.AddComponent<UILabel>();

		// Decorations: the skip button and the Star Ore blink, a zap flickers by the head, and the
		// backdrop's mesh carries vertex handles.
		opening.skipButton.AddComponent<UIBlinker>().blinkFrequency = 0.5f;
		opening.tileStarOre.AddComponent<Tk2dBlinker>().blinkFrequency = 0.5f;
		GameObject zap = Child(opening.floatHead, "Zap");
		zap.AddComponent<AnimatedAlpha>();
		UIZap zapper = zap.AddComponent<UIZap>();
		zapper.zapper = true;
		zapper.zapFrequency = 1f;
		zapper.zapAlpha = 1f;
		opening.BGs.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, new Vector3(0f, 1f, 0f), Vector3.one } };
		opening.BGs.AddComponent<VertHandler>();
		root.SetActive(true);
	}

	private static void BuildTitle()
	{
		GameObject root = BuildStrata(TitleLayout, false, 3f, "Cave");
		Strata strata = root.GetComponent<Strata>();
		strata.tutorial = true;
		Set(strata, "startTile", strata.GetTile(12, 6));
		strata.GetTile(17, 9).GetComponent<StrataPortal>().targetScene = STAGE;
		// On the way to the dynamite, a panel explains the trap buttons once.
		TutorialInvoker invoker = strata.GetTile(13, 5).gameObject.AddComponent<TutorialInvoker>();
		invoker.spriteName = "BOMB";
		invoker.oneTime = true;
		root.SetActive(true);
	}

	// The last Atlantis stage: the quest to find its Star Ore, with no reward since the ending
	// destroys the manager that holds rewards, and the portal that then leads to the ending, under
	// drifting dots and shafts of light.
	private static void BuildBossStage()
	{
		string[] layout = new string[28];
		layout[0] = "....T..............P";
		for(int row = 1; row < 27; row++)
			layout[row] = new string('#', 20);
		layout[27] = new string('=', 20);
		GameObject root = BuildStrata(layout, false, 3f, "Cave");
		FindQuest find = Child(root, "FindQuest").AddComponent<FindQuest>();
		find.treasures = new TreasureCommand[0];
		find.itemNum = 1;
		find.itemName = "Star Ore";
		find.iconSprite = "Star Ore";
		Set(root.GetComponent<Strata>(), "quests", new GameQuest[] { find });
		AtlanDotsAnim dots = Child(root, "Dots").AddComponent<AtlanDotsAnim>();
		dots.waitTime = 1f;
		dots.dots.Add(Child(dots.gameObject, "Dot").AddComponent<tk2dSprite>().gameObject);
		AtlanLightAnim light = Child(root, "Sunlight").AddComponent<AtlanLightAnim>();
		light.waitTime = 2f;
		light.suns.Add(Child(light.gameObject, "Sun").AddComponent<tk2dSprite>().gameObject);
		root.SetActive(true);
	}

	// The closing cut-scene: the digger runs from a boulder, the head speaks, and the ending panel
	// offers to explore on or to leave.
	private static void BuildEnding()
	{
		StringsFactory strings = ((GameObject)Object.Instantiate(Load("StringsFactory"))).GetComponent<StringsFactory>();
		GameObject root = new GameObject("Ending");
		root.SetActive(false);
		SFXManager sfx = Child(root, "SFX").AddComponent<SFXManager>();
		Camera cam = Child(root, "Camera").AddComponent<Camera>();
		cam.gameObject.tag = "MainCamera";

		EndingPanel panel = Child(root, "EndingPanel").AddComponent<EndingPanel>();
		panel.strFactory = strings;
		panel.exploreButton = Button(panel.gameObject, "Explore");
		panel.leaveButton = Button(panel.gameObject, "Leave");
		panel.warningLabel = Child(panel.gameObject, "Warning").AddComponent<UILabel>();
		foreach(GameObject go in new[] { panel.exploreButton, panel.leaveButton, panel.warningLabel.gameObject })
			go.SetActive(false);
		// Decorations: the panel keeps its children centred, can tween its clip size and springs to
		// Leave when it is pressed; Explore has frames to animate, a glow flickers, and the boulder
		// can fade.
		panel.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 400f, 300f);
		panel.gameObject.AddComponent<UIScrollView>();
		panel.gameObject.AddComponent<ClipSizeTweener>().targetSize = new Vector2(400f, 100f);
		panel.gameObject.AddComponent<UI_CenterChildren>();
		panel.leaveButton.AddComponent<SpringInvoker>().target = panel.gameObject;
		UIButtonAnimator frames = panel.exploreButton.AddComponent<UIButtonAnimator>();
		frames.fps = 8f;
		frames.frames = 2;
		frames.prefix = "gray_button";
		frames.loop = true;
		GameObject glow = Child(panel.gameObject, "Glow");
		glow.AddComponent<UISprite>();
		panel.gameObject.AddComponent<UIGroupFlicker>().animators = new[] { glow.AddComponent<UIAlphaAnimator>() };

		// The cut-scene's handlers share the digger's object, as DiggerAnimHandler animates itself.
		GameObject digger = Child(root, "Digger");
		digger.SetActive(false);
		Animator(digger, "Idle", "Walk", "LookUp");
		ClosingAnims.TileAnimHandler tiles = digger.AddComponent<ClosingAnims.TileAnimHandler>();
		tiles.tiles = Child(root, "Tiles");
		tiles.bgObj = Child(root, "BG");
		tiles.tileSprites = new List<tk2dSprite>();
		for(int i = 0; i < 3; i++)
		{
			tk2dSprite tile = Child(tiles.tiles, "Tile" + i).AddComponent<tk2dSprite>();
			tile.transform.position = new Vector3(i * Constants.DEFAULT_INTERVAL.x, 0f, 0f);
			tiles.tileSprites.Add(tile);
		}
		tiles.directionalLight = Child(root, "Light").AddComponent<Light>();
		ClosingAnims.DiggerAnimHandler looks = digger.AddComponent<ClosingAnims.DiggerAnimHandler>();
		looks.exclam = Child(digger, "Exclam").AddComponent<tk2dSprite>();
		looks.sfxManager = sfx;
		ClosingAnims.BoulderHandler boulder = digger.AddComponent<ClosingAnims.BoulderHandler>();
		boulder.boulder = Child(root, "Boulder").AddComponent<tk2dSprite>();
		boulder.boulder.gameObject.AddComponent<MeshRenderer>();
		boulder.boulder.gameObject.AddComponent<AudioSource>();
		boulder.boulder.gameObject.AddComponent<LightFade>();
		ClosingAnims.HeadAnimHandler head = digger.AddComponent<ClosingAnims.HeadAnimHandler>();
		head.strFactory = strings;
		head.sfxManager = sfx;
		head.dialLabel = Child(root, "Dialogue").AddComponent<UILabel>();
		head.endedLabel = Child(root, "Ended").AddComponent<UILabel>();
		head.endedLabel.gameObject.SetActive(false);
		head.headAnim = Animator(Child(root, "Head"), "Idle", "Talk");
		head.head = head.headAnim.GetComponent<tk2dSprite>();
		head.bolts = Sprites(root, "Bolt", 2);
		head.hitTiles = Sprites(root, "HitTile", 2);
		head.cracks = Sprites(root, "Crack", 2);
		head.secondBolts = Sprites(root, "SecondBolt", 2);
		head.stackTiles = Sprites(root, "StackTile", 2);
		GameObject fader = Child(root, "Fader");
		fader.AddComponent<GUITexture>();
		head.fader = fader.AddComponent<ScreenFader>();
		digger.AddComponent<ClosingAnims.RayAnimHandler>().rays = Sprites(root, "Ray", 3);
		// Last, as it starts the first stage of the cut-scene as it wakes.
		MainAnimHandler main = digger.AddComponent<MainAnimHandler>();
		main.sfxManager = sfx;
		main.endingPanel = panel;
		root.SetActive(true);
		digger.SetActive(true);
	}

	private static List<tk2dSprite> Sprites(GameObject parent, string name, int count)
	{
		return Enumerable.Range(0, count).Select(i => Child(parent, name + i).AddComponent<tk2dSprite>()).ToList();
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// A sprite with an animator holding the clips a script plays.
	private static tk2dSpriteAnimator Animator(GameObject go, params string[] clips)
	{
		go.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
		foreach(string clip in clips)
			animator.clips.Add(new tk2dSpriteAnimationClip { name = clip, fps = 12, frames = new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() } });
		return animator;
	}

	// An NGUI button with its label.
	private static GameObject Button(GameObject parent, string name)
	{
		GameObject button = Child(parent, name);
		button.AddComponent<UISprite>();
		button.AddComponent<UIButton>();
		Child(button, "Label").AddComponent<UILabel>();
		return button;
	}

	private static void BuildMeta()
	{
		GameObject root = BuildStrata(MetaLayout, true, 3f, "Home");
		Strata strata = root.GetComponent<Strata>();
		strata.tutorial = true;
		// The digger arrives by the exit portal.
		Set(strata, "startTile", strata.GetTile(0, 21));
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
