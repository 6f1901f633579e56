/*
 * Builds each stage scene from prefabs, holds the save manager, audio, HUD and factory references,
 * and tracks quest rewards between stages. Awake creates shared helpers and may load the saved
 * scene. Start and OnLevelWasLoaded both lead into SetupScene, which the initialized flag lets run
 * once until UnmarkAsInitialized clears it. Objects are spawned through named pools that are
 * created on first use. Quest rewards go from AddReward into a list sorted by quest index,
 * DisplayRewards shows them on a meta level, and ResolveRewards pays them, records them in
 * questsProgress and saves.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections;
using System.Collections.Generic;
using System;
using PathologicalGames;
using System.Linq;
using System.Diagnostics;

public class GameManager : Singleton<GameManager>
{
	private const string CHAR_PREFAB_DIR = "Prefabs/Characters/";
	private const string STRATA_HUD_PREFAB = "Prefabs/HUD/StrataHUD";
	private const string META_HUD_PREFAB = "Prefabs/HUD/MetaHUD";
	private const string INV_FACTORY_PREFAB = "Prefabs/InventoryFactory";
	private const string STRATA_FACTORY_PREFAB = "Prefabs/StrataFactory";
	private const string STRINGS_FACTORY_PREFAB = "Prefabs/StringsFactory";

	[SerializeField]
	private Strata strata;
	[SerializeField]
	private Digger digger;
	[SerializeField]
	private StrataHUDManager strataHud;
	[SerializeField]
	private MetaHUDManager metaHud;
	[SerializeField]
	private InventoryFactory invFactory;
	[SerializeField]
	private StrataFactory strataFactory;
	[SerializeField]
	private StringsFactory stringsFactory;
	[SerializeField]
	private BGMManager bgmManager;
	[SerializeField]
	private SFXManager sfxManager;
	[SerializeField]
	private AmbientSoundManager ambientManager;
	[SerializeField]
	private IconSpriteManager iconManager;

	public OnScreenLogger logger;
	public float buildTime;
	public TutorialHandler tutorialHandler;

	private bool initialized;
	private bool paused;
	private SaveManager saveManager;
	private Stopwatch sw;
	/// <summary>
	/// Temporary digger changes, reverted on quit before the last save.
	/// </summary>
	private ArrayList tempUpgrades;
	/// <summary>
	/// Pending quest rewards, kept sorted by index by AddReward and emptied by ResolveRewards or
	/// ClearRewards.
	/// </summary>
	private List<QuestData> rewards;
	/// <summary>
	/// Stored quest state keyed by stage scene name. LoadQuestProgress reads it by the loaded
	/// scene's name, and ResolveRewards replaces a scene's list.
	/// </summary>
	private Dictionary<string, List<QuestData>> questsProgress;
	/// <summary>
	/// Read and cleared by OnLevelWasLoaded, so each one affects only the next loaded scene.
	/// </summary>
	public static bool fromTitle;
	public static bool loadScene;

	protected GameManager() {}

	/* Unity Methods */
	void Awake()
	{
		// The marker pool is looked up by name, so a reload or a second manager does not duplicate
		// it.
		if(GameObject.Find("MarkerPool") == null)
		{
			GameObject pool = Instantiate(Resources.Load("Prefabs/MarkerPool")) as GameObject;
			pool.name = "MarkerPool";
		}

		SocialHelper.Init();
		Application.targetFrameRate = Constants.FPS;
		buildTime = 0;
		tempUpgrades = new ArrayList();
		rewards = new List<QuestData>();
		questsProgress = new Dictionary<string, List<QuestData>>();
		if(Constants.ON_SCREEN_DEBUG)
			logger = gameObject.AddComponent<OnScreenLogger>();
		saveManager = new SaveManager();
		sw = new Stopwatch();
		tutorialHandler = new TutorialHandler();
		HUDFPS hudFPS = gameObject.AddComponent<HUDFPS>();
		if(Constants.ON_SCREEN_RESOURCE)
			hudFPS.verbose = true;

		// Made before the early return below, so even the opening scene gets a strings factory.
		CreateStringsFactory();

		// A manager made in the opening leaves continuing to its Load Game button.
		if(Application.loadedLevelName == "OpeningScene")
			return;

		// A missing or "false" FromEnding flag loads the saved scene. Any other value skips the
		// load once and removes the flag, so the next start loads normally.
		if(!PlayerPrefs.HasKey("FromEnding") || PlayerPrefs.GetString("FromEnding") == "false")
			saveManager.LoadSavedScene();
		else
			PlayerPrefs.DeleteKey("FromEnding");
	}

	void Start()
	{
		SetupScene();
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
	}

	private void SetupScene()
	{
		// Guards against setting up twice; UnmarkAsInitialized resets it for the next scene. A scene
		// with no stage, such as the opening or the ending, has nothing to set up.
		if(initialized || strata == null)
			return;
		// Factories and audio come first: the digger prefab name is read from the strings factory,
		// and the music at the end needs the BGM manager made here.
		iconManager = new IconSpriteManager();
		CreateInvFactory();
		CreateStrataFactory();
		CreateAudioManagers();
		if(digger == null)
			CreateDigger(Singleton<GameManager>.Instance.StrFactory.GetString("DIGGER_ANI"));

		if(strata && strata.metaLevel)
		{
			RenderSettings.ambientLight = Constants.AMBIENT_COLOR_META;
			CreateMetaHUD();
		}
		else
		{
			RenderSettings.ambientLight = Constants.AMBIENT_COLOR_DEFAULT;
			CreateStrataHUD();
		}

		// Rewards are loaded and shown only on a meta level, after its HUD exists, since
		// DisplayRewards works through metaHud.
		if(strata.metaLevel)
		{
			saveManager.LoadRewards();
			DisplayRewards();
		}
		saveManager.LoadGameSettings();

		bgmManager.Play(strata.bgm, 1.0f);

		initialized = true;
	}

	/// <summary>
	/// Nothing happens when no rewards are pending. Otherwise the sell and restore buttons stay
	/// disabled until ResolveRewards turns them back on.
	/// </summary>
	public void DisplayRewards()
	{
		if(rewards.Count > 0)
		{
			metaHud.DisableSellButton();
			metaHud.DisableRestoreButtons();
			metaHud.AddNewPanel((GameObject) Resources.Load("Prefabs/HUD/QuestCompletePanel"));
		}
	}

	/* Getts and Setts */
	public Strata CurrentStrata
	{
		get { return strata; }
		set { strata = value; }
	}

	public Digger CurrentDigger
	{
		get { return digger; }
		set { digger = value; }
	}

	public StrataHUDManager StrataHud
	{
		get { return strataHud; }
		set { strataHud = value; }
	}

	public MetaHUDManager MetaHud
	{
		get { return metaHud; }
		set { metaHud = value; }
	}

	public InventoryFactory InvFactory
	{
		get { return invFactory; }
		set { invFactory = value; }
	}

	public StringsFactory StrFactory
	{
		get { return stringsFactory; }
		set {stringsFactory = value; }
	}

	public SaveManager SaveUtil
	{
		get { return saveManager; }
	}

	public OnScreenLogger Logger
	{
		get { return logger; }
	}

	public float BuildTime
	{
		get { return buildTime; }
	}

	public List<QuestData> Rewards
	{
		get { return rewards; }
	}

	public Dictionary<string, List<QuestData>> QuestsProgress
	{
		get { return questsProgress; }
		set { questsProgress = value; }
	}

	public StrataFactory Stages
	{
		get { return strataFactory; }
		set { strataFactory = value;}
	}

	public bool Paused
	{
		get { return paused; }
	}

	public BGMManager BgmManager
	{
		get { return bgmManager; }
	}

	public SFXManager SfxManager
	{
		get { return sfxManager; }
	}

	public AmbientSoundManager AmbientManager
	{
		get { return ambientManager; }
	}

	public IconSpriteManager IconManager
	{
		get { return iconManager; }
	}

	/// <summary>
	/// Each audio manager is found among the children of one spawned prefab; if the prefab lacks
	/// one, that field is left null.
	/// </summary>
	public void CreateAudioManagers()
	{
		GameObject go = Singleton<GameManager>.Instance.InstantiatePrefab(
			"Handlers", (GameObject) Resources.Load("Prefabs/AudioManager")
		);
		bgmManager = go.GetComponentInChildren<BGMManager>();
		sfxManager = go.GetComponentInChildren<SFXManager>();
		ambientManager = go.GetComponentInChildren<AmbientSoundManager>();
	}

	/// <summary>
	/// The name serves both as the prefab path under the characters folder and as the spawned
	/// object's name.
	/// </summary>
	public void CreateDigger(string name)
	{
		InstantiatePrefab("Creatures",
			(GameObject) Resources.Load(CHAR_PREFAB_DIR + name), name);
	}

	public void CreateStrataHUD()
	{
		InstantiatePrefab("UI",
			(GameObject) Resources.Load(STRATA_HUD_PREFAB), "StrataHUD");
	}

	public void CreateMetaHUD()
	{
		InstantiatePrefab("UI",
			(GameObject) Resources.Load(META_HUD_PREFAB), "MetaHUD");
	}

	public void CreateStringsFactory()
	{
		// Kept as the manager's own, as the factory does not register itself in the opening or the
		// ending, where a manager can be made.
		stringsFactory = InstantiatePrefab("Strings",
			(GameObject) Resources.Load(STRINGS_FACTORY_PREFAB), "StringsFactory")
			.GetComponent<StringsFactory>();
	}

	public void CreateInvFactory()
	{
		InstantiatePrefab("Handlers",
			(GameObject) Resources.Load(INV_FACTORY_PREFAB), "InventoryFactory");
	}

	public void CreateStrataFactory()
	{
		InstantiatePrefab("Handlers",
			(GameObject) Resources.Load(STRATA_FACTORY_PREFAB), "StrataFactory");
	}

	/// <summary>
	/// Spawns prefab from the pool named poolName, creating the pool on first use. The object is
	/// named objName or, when that is null, after the prefab. Only the Strings pool is kept across
	/// scene loads.
	/// </summary>
	public GameObject InstantiatePrefab(string poolName, GameObject prefab,
	                                    string objName = null)
	{
		// If nonexisting create new pool
		if(!PoolManager.Pools.ContainsKey(poolName))
		{
			SpawnPool sp = PoolManager.Pools.Create(poolName);
			// keep strings alive through scenes
			if(poolName == "Strings")
				sp.dontDestroyOnLoad = true;
		}
		// if existing, instantiate new item
		Transform tform = PoolManager.Pools[poolName].Spawn(prefab);
		if(objName == null)
			tform.name = prefab.name;
		else
			tform.name = objName;

		return tform.gameObject;
	}

	/// <summary>
	/// Same as the overload above but placed at pos and rot; a pool created here is not marked to
	/// survive scene loads.
	/// </summary>
	public GameObject InstantiatePrefab(string poolName, GameObject prefab,
	                                    Vector3 pos,  Quaternion rot,
	                                    string objName = null)
	{
		// If nonexisting create new pool
		if(!PoolManager.Pools.ContainsKey(poolName))
		{
			PoolManager.Pools.Create(poolName);
		}
		// if existing, instantiate new item
		Transform tform = PoolManager.Pools[poolName].Spawn(prefab, pos, rot);
		if(objName == null)
			tform.name = prefab.name;
		else
			tform.name = objName;

		return tform.gameObject;
	}

	/// <summary>
	/// A null object is ignored. Seconds of 0 despawns at once, and any other value passes the
	/// delay to the pool.
	/// </summary>
	public void DestroyInstance(string poolName, GameObject obj, float seconds = 0.0f)
	{
		if(obj == null)
			return;

		if(seconds == 0.0f)
			PoolManager.Pools[poolName].Despawn(obj.transform);
		else
			PoolManager.Pools[poolName].Despawn(obj.transform, seconds);

	}

	void OnLevelWasLoaded (int index)
	{
		// The flusher scene gets no marker pool, achievement or setup.
		if (Application.loadedLevelName == "SceneFlusher") {
			return;
		}

		if(GameObject.Find("MarkerPool") == null)
		{
			GameObject pool = Instantiate(Resources.Load("Prefabs/MarkerPool")) as GameObject;
			pool.name = "MarkerPool";
		}

		// Coming from the title screen, setup is skipped once if the manager has already set this
		// scene up; one made in the opening has not.
		if (fromTitle) {
			fromTitle = false;
			if (initialized)
				return;
		}

		// A pending load with save data jumps straight to the saved scene, and setup waits for
		// that scene's own load. Without save data the request is dropped and this scene is set
		// up.
		if (loadScene && saveManager.HasSaveData()) {
			loadScene = false;
			saveManager.LoadSavedScene();
			return;
		}
		loadScene = false;

		// Stage achievements are posted before setup, against the scene just loaded.
		AchievementManager.PostStageProgress();
		SetupScene();
	}

	/// <summary>
	/// Regaining focus cancels pending local notifications. Losing it schedules four, each with a
	/// freshly fetched message and a longer delay.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if(focus)
			SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();
		else
		{
			SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(
				"Caves n' Chasms", stringsFactory.GetLocalNotifString(), 86400);
			SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(
				"Caves n' Chasms", stringsFactory.GetLocalNotifString(), 259200);
			SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(
				"Caves n' Chasms", stringsFactory.GetLocalNotifString(), 604800);
			SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(
				"Caves n' Chasms", stringsFactory.GetLocalNotifString(), 2419200);
		}
	}

	/// <summary>
	/// Acts only after setup and outside the title screen. It saves, stops time and opens the pause
	/// menu of whichever HUD exists, the stage HUD first; paused false does nothing here.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if(!initialized)
			return;
		if(paused && Application.loadedLevelName != "TitleScreen")
		{
			SaveUtil.SaveData();
			PauseGame(true);
			if(strataHud)
				strataHud.ShowPauseMenu();
			else if(metaHud)
				metaHud.ShowPauseMenu();
		}
	}

	/// <summary>
	/// Temporary upgrades are reverted first, so the save is written after they are undone.
	/// </summary>
	void OnApplicationQuit()
	{
		foreach(ModifyDiggerCommand command in tempUpgrades)
		{
			command.Revert();
		}
		SaveUtil.SaveData();
	}

	public void UnmarkAsInitialized()
	{
		initialized = false;
	}

	public void Log(string message)
	{
		if(logger)
			logger.HandleLog(message);
	}

	public void StartBuildTime()
	{
		sw.Start();
	}

	/// <summary>
	/// Converts milliseconds to seconds, so 1500 ms gives 1.5. The stopwatch is never reset, so
	/// time from repeated Start and End calls adds up.
	/// </summary>
	public void EndBuildTime()
	{
		sw.Stop();
		buildTime = sw.ElapsedMilliseconds / 1000.0f;
	}

	/// <summary>
	/// Goes to the stage HUD if present, otherwise the meta HUD, otherwise nowhere.
	/// </summary>
	public void PushNotifMessage(string message)
	{
		if(strataHud != null)
			strataHud.notifHandler.PushMessage(message);
		else if(metaHud != null)
			metaHud.notifHandler.PushMessage(message);
	}

	/// <summary>
	/// Spawns a label over targetObj on the stage HUD, so strataHud must be set. Over the display
	/// time the label drifts, tilts, grows and fades.
	/// </summary>
	public void AddIngameLabel(GameObject targetObj, string message)
	{
		GameObject go = strataHud.AddNewPanel((GameObject) Resources.Load("Prefabs/HUD/IngameLabel"));
		UILabel label = go.GetComponent<UILabel>();
		label.text = message;
		go = strataHud.AddEnvObj(targetObj, go);
		UIAttacher attach = go.GetComponent<UIAttacher>();

		// Upward drift is 0.15 to 0.275 and sideways drift is 0.125 to 0.25. The drift is sent the
		// other way when the integer roll over {0, 1} gives 1.
		float endYOffset = UnityEngine.Random.Range(0.150f, 0.275f);
		float xOffset = UnityEngine.Random.Range(0.125f, 0.25f);
		int plusOrMinus = UnityEngine.Random.Range(0, 2);
		if(plusOrMinus == 1)
			xOffset = -xOffset;

		// The tilt's sign is opposite to xOffset: xOffset 0.2 with a roll of 100 gives -20
		// degrees.
		float localZ = UnityEngine.Random.Range(90.0f, 120.0f) * -xOffset;

		// The offset and rotation tweens are relative (true), so they add to the current values.
		HOTween.To(attach, Constants.ITEM_DISPLAY_TIME,
			new TweenParms()
				.Prop("offset", new Vector3(xOffset, endYOffset, 0), true)
				.Ease(EaseType.EaseOutQuad));

		HOTween.To(go.transform, Constants.ITEM_DISPLAY_TIME,
		           new TweenParms()
		           .Prop("localEulerAngles", new Vector3(0, 0, localZ) , true));

		// The color goes to transparent white while the font grows to 24, and the label object is
		// destroyed when this tween completes.
		HOTween.To(label, Constants.ITEM_DISPLAY_TIME,
			new TweenParms()
				.Prop("color", new Color(1, 1, 1, 0))
				.Prop("fontSize", 24)
				.Ease(EaseType.EaseInQuad)
				.OnComplete(delegate(TweenEvent p_callbackData) {
					NGUITools.Destroy(label.gameObject);
				})
		);
	}

	public void AddTempUpgrade(ModifyDiggerCommand command)
	{
		tempUpgrades.Add(command);
	}

	/// <summary>
	/// Copies the quest into QuestData tagged with the current stage scene. Find quests are marked
	/// to save unless they seek the Amulet; kill and travel quests are saved only after
	/// ValidateReward marks them. The rewards list is new, but its commands are the quest's own
	/// objects.
	/// </summary>
	public void AddReward(GameQuest quest)
	{
		QuestData data = new QuestData();
		data.strataScene = Singleton<GameManager>.Instance.CurrentStrata.SceneName;
		data.index = quest.index;
		if(quest is FindQuest)
		{
			data.type = QuestType.FIND_QUEST;
			if(((FindQuest) quest).itemName != "Amulet")
				data.save = true;
		}
		else if(quest is KillQuest)
		{
			data.type = QuestType.KILL_QUEST;
		}
		else if(quest is TravelQuest)
		{
			data.type = QuestType.TRAVEL_QUEST;
		}
		data.message = quest.GetMessage();
		data.iconSprite = quest.iconSprite;
		data.progress = quest.GetProgressString();
		data.progressMessage = quest.GetProgressMessage();
		data.rewards = new List<TreasureCommand>();
		foreach(TreasureCommand t in quest.treasures)
		{
			data.rewards.Add(t);
		}
		data.resolved = quest.IsResolved();
		AddReward(data);
	}

	/// <summary>
	/// Re-sorted by quest index after every add. OrderBy is stable, so entries with equal indexes
	/// keep their insertion order.
	/// </summary>
	public void AddReward(QuestData data)
	{
		rewards.Add(data);
		rewards = rewards.OrderBy(d => d.index).ToList();
	}

	public void UpdateRewardProgress(GameQuest quest)
	{
		// Rewards are reached by their quest index, as a quest may have none.
		int i = (rewards == null) ? -1 : rewards.FindIndex(d => d.index == quest.index);
		if(i < 0)
			return;
		QuestData data = rewards[i];
		data.progress = quest.GetProgressString();
		data.progressMessage = quest.GetProgressMessage();
		rewards[i] = data;
	}

	/// <summary>
	/// Marks the pending reward with this quest index as resolved and to be saved; an unknown index
	/// is ignored.
	/// </summary>
	public void ValidateReward(int index)
	{
		int i = (rewards == null) ? -1 : rewards.FindIndex(d => d.index == index);
		if(i < 0)
			return;
		QuestData data = rewards[i];
		data.resolved = true;
		data.save = true;
		rewards[i] = data;
	}

	public void ClearRewards()
	{
		rewards.Clear();
	}

	/// <summary>
	/// Runs the treasures of each resolved reward unless the stored progress already shows it
	/// resolved. The paid check reads questsProgress before that list is replaced below, so the
	/// order of these steps matters.
	/// </summary>
	public void ResolveRewards()
	{
		List<QuestData> saves = new List<QuestData>();
		string sceneName = null;
		foreach(QuestData data in rewards)
		{
			if(data.save)
			{
				saves.Add(data);
			}
			sceneName = data.strataScene;
			// A quest already resolved in the stored progress was paid on an earlier visit.
			bool paid = questsProgress.ContainsKey(sceneName) &&
				questsProgress[sceneName].Any(q => q.index == data.index && q.resolved);
			if(data.resolved && !paid)
			{
				foreach(TreasureCommand command in data.rewards)
				{
					command.Execute();
				}
			}
		}
		// The stored list for the scene named by the last reward becomes the rewards marked save.
		// With no rewards, sceneName stays null and the store is left alone.
		if(!string.IsNullOrEmpty(sceneName))
		{
			if(questsProgress.ContainsKey(sceneName))
				questsProgress[sceneName] = saves;
			else
				questsProgress.Add(sceneName, saves);
		}
		ClearRewards();
		// Re-enables the buttons DisabledRewards turned off, then saves and refreshes any stage
		// dialogue.
		metaHud.EnableSellButton(GameObject.FindGameObjectWithTag("Home"));
		metaHud.EnableRestoreButtons(GameObject.FindGameObjectWithTag("Home"));
		saveManager.SaveData();

		StrataDialogue stratDialogue = 
			FindObjectOfType<StrataDialogue>();
		if(stratDialogue != null)
		{
			stratDialogue.UpdateDialogues();
		}

	}

	/// <summary>
	/// Restores a quest from the list stored under the loaded scene's name, resolving it with false
	/// passed when the entry is resolved. A missing scene or index leaves the quest as it is.
	/// </summary>
	public void LoadQuestProgress(GameQuest quest)
	{
		if(!questsProgress.ContainsKey(UnityEngine.Application.loadedLevelName))
			return;

		List<QuestData> datas = questsProgress[UnityEngine.Application.loadedLevelName];
		QuestData data = datas.FirstOrDefault(q => q.index == quest.index);
		if(data != null)
		{
			quest.LoadProgressString(data.progress);
			if(data.resolved)
				quest.ResolveQuest(false);
		}
	}

	public void TogglePause()
	{
		PauseGame(!paused);
	}

	/// <summary>
	/// A time scale of 0 stops time-scaled updates, but UI scripts timed with realtimeSinceStartup
	/// keep running.
	/// </summary>
	public void PauseGame(bool paused)
	{
		if(paused)
			Time.timeScale = 0.0f;
		else
			Time.timeScale = 1.0f;
		this.paused = paused;
	}

	/// <summary>
	/// Sets the static modal flag, hides or shows the main panel of whichever HUD exists, and
	/// pauses the game for as long as the modal is shown.
	/// </summary>
	public void NotifyModal(bool modal)
	{
		StrataHUDManager.GUI_MODAL_PRESENT = modal;
		if(strataHud)
		{
			if(modal)
				strataHud.HideMainPanel();
			else
				strataHud.ShowMainPanel();
		}
		else if(metaHud)
		{
			if(modal)
				metaHud.HideMainPanel();
			else
				metaHud.ShowMainPanel();
		}
		PauseGame(modal);
	}

	/// <summary>
	/// With noGM the fader is instantiated directly, without the pools, so this works when no
	/// manager exists; otherwise it spawns into the UI pool.
	/// </summary>
	public static void FadeTransition(string sceneName, float fadeSpeed, bool noGM = false)
	{
		GameObject fader = Resources.Load("Prefabs/HUD/SceneFader") as GameObject;
		GameObject go = null;
		if(noGM)
			go = Instantiate(fader, Vector3.zero, Quaternion.identity) as GameObject;
		else
			go = Singleton<GameManager>.Instance.InstantiatePrefab("UI", 
				fader , Vector3.zero, Quaternion.identity);
		SceneFader sf = go.GetComponentInChildren<SceneFader>();
		sf.Init(sceneName, fadeSpeed);
	}
}
