/*
 * Controls one grid character on a strata map: the player-driven digger when no Monster component
 * is attached, or a monster otherwise. Every branch on monster == null separates the two roles.
 * OnSpawned caches components and, for the player, creates a follow camera. Start then builds
 * inventory, equipment, traps and the light, loads or writes save data, and enters the first
 * CharacterState. Each frame Update reads pointer input, which draws tiles into nextPath; on
 * release they are moved into movePath. GetNextTargetTile then takes movePath from the front as
 * targetTile, and the current state moves or digs into it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PathologicalGames;

/// <summary>
/// Start reads _transform and monster, which OnSpawned assigns, so OnSpawned must run first for the
/// player and monster branches to be chosen correctly.
/// </summary>
public class Digger : MonoBehaviour {
	/// <summary>
	/// Resources path loaded by CreateLight; the loaded light is parented under this character.
	/// </summary>
	public const string LIGHT_PREFAB = "Prefabs/LightSource";
	/// <summary>
	/// Added to a tile's world position so the character is drawn at z -1 relative to the tile.
	/// </summary>
	public const float ZPOS = -1.0f;

    /// <summary>
    /// InTile treats the character as standing on a tile when both the x and y differences are
    /// within this many world units.
    /// </summary>
    private const float TILE_POS_TOLERANCE = 0.001f;

	/// <summary>
	/// Damage dealt by ApplyDamage(Digger); it is also compared against the player's durability to
	/// detect a killing blow.
	/// </summary>
	[SerializeField]private int digPower;
	/// <summary>
	/// Player health. ApplyDamage subtracts from this only when monster is null; monsters use hp
	/// instead.
	/// </summary>
	[SerializeField]private int durability;
	[SerializeField]private int maxDurability;
	[SerializeField]private int digSpeed;
	[SerializeField]private int moveSpeed;
	[SerializeField]private int jump;
	[SerializeField]private int lightPower;
	/// <summary>
	/// Tile this character occupies; UpdateCurrentTile keeps the tile's occupant list and the
	/// light's ParentTile in step with it.
	/// </summary>
	[SerializeField]private StrataTile currentTile;
	/// <summary>
	/// Next tile to step or dig into, taken from the front of the path by GetNextTargetTile.
	/// </summary>
	[SerializeField]private StrataTile targetTile;
	/// <summary>
	/// Last tile of the committed path; ResumePath searches toward it, and GetNextTargetTile drops
	/// it once currentTile reaches it.
	/// </summary>
	[SerializeField]private StrataTile goalTile;
	[SerializeField]private int sneak;

	// Monster attr.
	[SerializeField]private int hp;
	[SerializeField]private int maxHp;

    /// <summary>
    /// While true, GetNextTargetTile returns at once and swipes add no tiles. AppendNextPath and
    /// TrimPath hold it only during their work; a distant tap made while not idle sets it and
    /// leaves it set.
    /// </summary>
    private bool lockPath;
    public bool debugMovement;
    /// <summary>
    /// True from a mouse-down on an accepted tile until mouse-up; while it is true, CheckInput adds
    /// the tile under the pointer every frame.
    /// </summary>
    private bool tapped;
    /// <summary>
    /// Records how the current gesture built its path (NONE, SWIPE_NEW, SWIPE_APPEND, DISTANT_TAP).
    /// InvokeDiggerMove reads it before CheckInput resets it to NONE.
    /// </summary>
    private PathDrawMode drawMode;
    public Transform _transform;
	private TileDirection moveDirection;
	private Strata currentStrata;

	/// <summary>
	/// Committed steps, consumed from index 0 by GetNextTargetTile.
	/// </summary>
	private ArrayList movePath;
    /// <summary>
    /// Steps drawn during the current gesture; AppendNextPath moves them to the end of movePath on
    /// release.
    /// </summary>
    private ArrayList nextPath;
	private CharacterState currentState;
    private LightSource lightSource;
    private CameraHandler cameraHandler;
    private tk2dSprite sprite;
    private tk2dSpriteAnimator anim;
    private Monster monster;
    private bool paused;

	private InventoryHandler inventory;
	private TrapHandler traps;
	private EquipmentHandler equipment;
    public GameState gameState;
	public Vector3 offsetPos;

	/// <summary>
	/// Current damage blink; ApplyDamage kills it before starting another so two blinks never
	/// overlap.
	/// </summary>
	private Tweener blinkTweener;

	/// <summary>
	/// Set when a monster's hit is known to be lethal. The player's death then skips the plain died
	/// event, and the flag is reset.
	/// </summary>
	[HideInInspector]public bool killed;

    /// <summary>
    /// Caches the transform, Monster and sprite. A player registers itself as the GameManager's
    /// CurrentDigger and creates the DiggerCamera prefab at its position. The camera links back
    /// through DiggerRef.
    /// </summary>
    private void OnSpawned()
	{
		_transform = transform;
		monster = GetComponent<Monster>();
        sprite = GetComponent<tk2dSprite>();
        if (monster == null)
        {
            Singleton<GameManager>.Instance.CurrentDigger = this;
            GameObject camRef = Singleton<GameManager>.Instance.InstantiatePrefab("Handlers",
                (GameObject)Resources.Load("Prefabs/DiggerCamera"), _transform.position, Quaternion.identity);
            camRef.name = "DiggerCamera";
            cameraHandler = camRef.GetComponent<CameraHandler>();
            cameraHandler.DiggerRef = this;
        }
	}
	// Use this for initialization
	void Start ()
	{
		currentStrata = Singleton<GameManager>.Instance.CurrentStrata;
		anim = GetComponent<tk2dSpriteAnimator>();
        movePath = new ArrayList();
        nextPath = new ArrayList();
        lockPath = false;
        paused = false;
        if (monster == null)
		{
            // Other GameState values leave the global save and test-item flags as they were.
            if (gameState == GameState.NORMAL)
            {
                Constants.SAVE_ENABLED = true;
                Constants.TEST_ITEMS_ENABLED = false;
            }
            else if (gameState == GameState.TEST)
            {
                Constants.SAVE_ENABLED = false;
                Constants.TEST_ITEMS_ENABLED = true;
            }
			// Fresh handlers are created on every Start; traps is given the equipment handler.
			inventory = new InventoryHandler();
			equipment = new EquipmentHandler();
			traps = new TrapHandler();
			traps.SetEquipmentHandler(equipment);

			// UpdateCurrentTile runs before the TravelQuest start is recorded, so this first
			// placement resolves a travel quest only if a start was already set.
			UpdateCurrentTile(currentStrata.GetStartTile());
            TravelQuest.startRow = currentTile.Row;
            TravelQuest.startCol = currentTile.Col;
			// Unlike the monster branch below, the player also adds offsetPos to the tile
			// position.
			_transform.position = currentTile.GetWorldPos() + new Vector3(0, 0, ZPOS) + offsetPos;
			
			drawMode = PathDrawMode.NONE;

			CheckTutorial();

			traps.EquipByLevel(EquipmentSlot.TIME_BOMB, 0, 1);

			// add test items for now
			if (Constants.TEST_ITEMS_ENABLED) {
				SetTestItems();
            }

			// CreateLight sizes the light from lightPower and needs currentTile, which are set by
			// this point.
			equipment.ResolveEquipments();
			CreateLight();
			
			// Without a light the follow camera is disabled and dropped, and a fixed default
			// camera replaces it.
			if((lightSource == null)) {
				cameraHandler.gameObject.SetActive(false);
				cameraHandler = null;
                CreateDefaultCamera();
				
			} else {
				// The light's instance id is published through a static field so other code can
				// recognise the player's light.
				LightSource.DIGGER_LIGHT_ID = lightSource.GetInstanceID();
				// The zoom is clamped up to MIN_CAM_ZOOM and written back to the strata before
				// being applied as the camera's orthographic size.
				if(Singleton<GameManager>.Instance.CurrentStrata.camZoom < Constants.MIN_CAM_ZOOM) {
					Singleton<GameManager>.Instance.CurrentStrata.camZoom = Constants.MIN_CAM_ZOOM;
				}
				cameraHandler.GetComponent<Camera>().orthographicSize = Singleton<GameManager>.Instance.CurrentStrata.camZoom;
				// add check for metalevel
                if (Singleton<GameManager>.Instance.CurrentStrata.metaLevel)
                {
					lightSource.MarkAsPermanent();
				}
			}
			// SameScene is read before any save below; when it is false, the save data is backed
			// up after loading.
			bool sceneFlag = Singleton<GameManager>.Instance.SaveUtil.SameScene();

			// load save data if it can be loaded
			if(Constants.SAVE_ENABLED && Singleton<GameManager>.Instance.SaveUtil.HasSaveData()) {
				// load data
				Singleton<GameManager>.Instance.SaveUtil.LoadDigger(this);

				// resolve UI
				if(currentStrata.metaLevel) {
					// On a meta level a loaded player gets all traps refilled and hp and
					// durability set to their maxima. In a strata level only the durability HUD is
					// refreshed from the loaded values.
					traps.FillAllTraps();
					Singleton<GameManager>.Instance.MetaHud.UpdateCoinValue(
						inventory.GetItemNum("Coins"));
					hp = maxHp;
					durability = maxDurability;
				} else {
					Singleton<GameManager>.Instance.StrataHud.UpdateDurability((float)durability / (float)maxDurability);
				}
				// The state just loaded and adjusted is written back at once.
				Singleton<GameManager>.Instance.SaveUtil.SaveData();
				// resolve equipment
				equipment.ResolveEquipments();

				// Sizing the light anew starts a full burn, so the loaded burn is put back.
				float lightPercentage = lightSource.GetLightPercentage();
				lightSource.UpdateLightSize(lightPower, currentStrata.Darkness);
				lightSource.SetLightPercentage(lightPercentage);

			}
			else {
				// init camera if without save data
				cameraHandler.InitPos();
				// With no save data loaded, this initial state is saved.
				Singleton<GameManager>.Instance.SaveUtil.SaveData();
			}

			if(!sceneFlag)
				Singleton<GameManager>.Instance.SaveUtil.BackUpSaveData();
			
			// apply title items after save loading
			foreach (KeyValuePair<string, int> entry in InventoryFactory.titleItems)
				inventory.AddItem(entry.Key, entry.Value);
			// Cleared so the title items are added only once.
			InventoryFactory.titleItems.Clear();

			EnterState(new IdleState());

            // Strata 1 is unlocked for every player start, whatever the game state.
            Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 1", false);
            if (gameState == GameState.TEST)
            {
                SetTestStrata();
            }
            Singleton<GameManager>.Instance.EndBuildTime();
        }
        else
        {
            // spawn at second tile for monsters
            GetNextTargetTile();
            // Monsters take their first target from their own path before being placed on
            // currentTile without offsetPos, and start in MoveState.
            _transform.position = currentTile.GetWorldPos() + new Vector3(0, 0, ZPOS);
            EnterState(new MoveState());
        }
        // Monsters never create a light in this code, so for them this returns immediately.
        ExposeVisibleTiles();
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Equipment, traps and input are handled even while paused; only the state update below is
        // skipped.
        if(monster == null) {
            if(equipment != null) {
                equipment.Update();
            }
            if(traps != null) {
                traps.Update();
            }
            CheckInput();
        }
        if(paused) {
            return;
        }
        if(currentState != null) {
            currentState.Update();
        }
	}

    /// <summary>
    /// Methods below should only be used in TEST mode.
    /// </summary>
    private void SetTestStrata()
    {
        // Unlocks Strata 2 through Strata 31 in order; Start unlocks Strata 1 separately.
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 2", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 3", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 4", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 5", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 6", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 7", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 8", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 9", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 10", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 11", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 12", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 13", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 14", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 15", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 16", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 17", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 18", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 19", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 20", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 21", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 22", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 23", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 24", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 25", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 26", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 27", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 28", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 29", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 30", false);
        Singleton<GameManager>.Instance.Stages.UnlockStage("Strata 31", false);
    }

	/// <summary>
	/// Equips a fixed set of traps and equipment when TEST_ITEMS_ENABLED, before ResolveEquipments
	/// runs in Start.
	/// </summary>
	private void SetTestItems(){
		traps.EquipByLevel(EquipmentSlot.BOMB, 4, 4);
		traps.EquipByLevel(EquipmentSlot.CAVE_IN, 3, 4);
		traps.EquipByLevel(EquipmentSlot.SPIKE, 4, 1);
		traps.EquipByLevel(EquipmentSlot.TIME_BOMB, 6, 3);
		equipment.EquipByLevel(EquipmentSlot.DIGGING_TOOL, 6);
		equipment.EquipByLevel(EquipmentSlot.BOOTS, 2);
		equipment.EquipByLevel(EquipmentSlot.LANTERN, 1);
		equipment.EquipByLevel(EquipmentSlot.POWER, 3);
	}

	/// <summary>
	/// Moves occupancy to a new tile and refreshes the camera, portal, light and travel-quest
	/// state. Callers pass the tile being entered.
	/// </summary>
	public void UpdateCurrentTile(StrataTile tile)
	{
		if(cameraHandler) {
			cameraHandler.UpdatePos();
		}
        // InTile compares world positions, so this fires when the transform is already on the
        // tile, even if tile equals currentTile.
        if(currentTile != null && InTile(tile)) {

			// this occurs when digging down adjacent tiles
			tile.InvokeTutorial();
			CheckTutorial();
		}

		// Re-entering the same tile changes no occupancy or portal state.
		if(currentTile == tile)
			return;
		// The old tile loses this occupant and its portal is unresolved before the new tile takes
		// over.
		if(currentTile != null) {
			currentTile.RemoveOccupant(this.gameObject);
			currentTile.UnresolvePortal();
		}
		tile.AddOccupant(this.gameObject);
		currentTile = tile;
		if (lightSource != null) {
			lightSource.ParentTile = currentTile;
		}

        // Only the player resolves portals and travel quests. A travel quest receives the new row
        // and column once both start coordinates are not -1.
        if(monster == null) {
            currentTile.ResolvePortal();
            if(TravelQuest.startRow != -1 && TravelQuest.startCol != -1) {
                Hashtable param = new Hashtable();
                param.Add("row", currentTile.Row);
                param.Add("col", currentTile.Col);
                Singleton<GameManager>.Instance.CurrentStrata.ResolveQuests(QuestType.TRAVEL_QUEST, param);
            }
        }
    }

	/// <summary>
	/// Triggers tutorial steps by scene name and by the player's row and column. It runs only for
	/// the player on a strata flagged as a tutorial.
	/// </summary>
	public void CheckTutorial() {
		if(monster == null) 
		{
			if(currentStrata != null && currentStrata.tutorial) {
				TutorialHandler th = Singleton<GameManager>.Instance.tutorialHandler;
				// The title-screen tutorial chains steps that depend on earlier ones through
				// IsDone; the other scenes pair Activate with MarkAsDone on fixed tiles.
				if(Application.loadedLevelName == "TitleScreen") {

					if(currentTile.Row == 13 && currentTile.Col == 6) {
						Singleton<GameManager>.Instance.StrataHud.ScaleUpMainPanel();
						th.Activate(TutorialType.TRAP_POS);
					} else if(currentTile.Row == 13 && currentTile.Col == 4) {

						// temp code to re-enable bomb
						th.MarkAsDone(TutorialType.TRAP_POS);
						// Guarantees a time bomb is available. If the TIME_BOMB slot holds an item
						// whose count is 0, or the slot is missing, it is equipped again.
						if(traps.traps.ContainsKey(EquipmentSlot.TIME_BOMB)) {
							string item = traps.traps[EquipmentSlot.TIME_BOMB];
							int num = traps.GetItemList()[item];
							if(num == 0) {
								traps.EquipByLevel(EquipmentSlot.TIME_BOMB, 0, 1);
							}
						} else {
							traps.EquipByLevel(EquipmentSlot.TIME_BOMB, 0, 1);
						}

						if(th.IsDone(TutorialType.DYNAMITE)) {
							th.Activate(TutorialType.DYNAMITE_BUTTON);
						} else
							th.Activate(TutorialType.DYNAMITE);
					} else if(currentTile.Row == 17 && currentTile.Col == 4) {
						if(th.IsDone(TutorialType.MINERAL1))
							th.Activate(TutorialType.MINERAL2);
						else
							th.Activate(TutorialType.MINERAL1);
					} else if(currentTile.Row == 17 && currentTile.Col == 6) {
						StrataTile st = currentStrata.GetTile(7, 9);
						if(st.TilePower > 0) {
							th.Activate(TutorialType.AMULET);
						}
					} else if(th.currentStep == TutorialType.DYNAMITE_BUTTON) {
						th.Deactivate();
					}
				} else if(Application.loadedLevelName == "MetaLevel1") {
					if(currentTile.Row == 0 && currentTile.Col == 21) {
						th.Activate(TutorialType.FORGE1);
					} else if(currentTile.Row == 1 && currentTile.Col == 18) {
						th.MarkAsDone(TutorialType.FORGE1);
						th.Activate(TutorialType.FORGE2);
					} else if(currentTile.Row == 1 && currentTile.Col == 16) {
						th.MarkAsDone(TutorialType.FORGE2);
						th.Activate(TutorialType.UPGRADE);
					} else if(currentTile.Row == 0 && currentTile.Col == 20) {
						if(th.IsDone(TutorialType.UPGRADE)) {
							th.MarkAsDone(TutorialType.RETURN_HEAD);
							th.Activate(TutorialType.GATHER);
						}
					} else if(th.currentStep == TutorialType.GATHER && !th.IsDone(TutorialType.GATHER)) {
						th.MarkAsDone(TutorialType.GATHER);
					}
				} else if(Application.loadedLevelName == "ModLevel1") {
					if(currentTile.Row == 0 && currentTile.Col == 3) {
						th.Activate(TutorialType.MONSTER);
						th.MarkAsDone(TutorialType.MONSTER);
					} else if(currentTile.Row == 5 && currentTile.Col == 3) {
						th.Deactivate();
						th.Activate(TutorialType.MINERALS);
						th.MarkAsDone(TutorialType.MINERALS);
					}
				} else if(Application.loadedLevelName == "ModLevel2") {
					if(currentTile.Row == 0 && currentTile.Col == 6) {
						th.Activate(TutorialType.DYNAMITE_KILL);
						th.MarkAsDone(TutorialType.DYNAMITE_KILL);
					} else if(currentTile.Row == 4 && currentTile.Col == 6) {
						th.Activate(TutorialType.ENERGY_PACK);
						th.MarkAsDone(TutorialType.ENERGY_PACK);
					}
				} else if(Application.loadedLevelName == "ModLevel3") {
					if(currentTile.Row == 3 && currentTile.Col == 7) {
						th.Activate(TutorialType.BOOTS);
						th.MarkAsDone(TutorialType.BOOTS);
					} else if(currentTile.Row == 8 && currentTile.Col == 4) {
						th.Activate(TutorialType.PORTAL_MINERAL);
						th.MarkAsDone(TutorialType.PORTAL_MINERAL);
					}
				} else if(Application.loadedLevelName == "ModLevel4") {
					if(currentTile.Row == 7 && currentTile.Col == 5) {
						th.Activate(TutorialType.RIGHT_PATH);
						th.MarkAsDone(TutorialType.RIGHT_PATH);
					}
				} else if(Application.loadedLevelName == "ModLevel5") {
					if(currentTile.Row == 1 && currentTile.Col == 4) {
						th.Activate(TutorialType.CHAIN_DAMAGE);
						th.MarkAsDone(TutorialType.CHAIN_DAMAGE);
					} else if(currentTile.Row == 7 && currentTile.Col == 4) {
						th.Activate(TutorialType.STAR_ORE);
						th.MarkAsDone(TutorialType.STAR_ORE);
					}
				} else if(Application.loadedLevelName == "ModLevel6") {
					if(currentTile.Row == 4 && currentTile.Col == 2) {
						th.Activate(TutorialType.SPAWN_TILE);
						th.MarkAsDone(TutorialType.SPAWN_TILE);
					} else if(currentTile.Row == 15 && currentTile.Col == 5) {
						th.Activate(TutorialType.DRILL_UP);
						th.MarkAsDone(TutorialType.DRILL_UP);
					}
				} else if(Application.loadedLevelName == "ModLevel7") {
					if(currentTile.Row == 5 && currentTile.Col == 10) {
						th.Activate(TutorialType.HIGH_STAR_ORE);
						th.MarkAsDone(TutorialType.HIGH_STAR_ORE);
					}
				} else if(Application.loadedLevelName == "ModLevel8") {
					if(currentTile.Row == 2 && currentTile.Col == 9) {
						th.Activate(TutorialType.TRICKY_LAYOUT);
						th.MarkAsDone(TutorialType.TRICKY_LAYOUT);
					}
				} else if(Application.loadedLevelName == "ModLevel9") {
					if(currentTile.Row == 7 && currentTile.Col == 15) {
						th.Activate(TutorialType.MORE_AMULET);
						th.MarkAsDone(TutorialType.MORE_AMULET);
					}
				} else if(Application.loadedLevelName == "ModLevel10") {
					if(currentTile.Row == 5 && currentTile.Col == 13) {
						th.Activate(TutorialType.JUMP_UP);
						th.MarkAsDone(TutorialType.JUMP_UP);
					}
				}
				else if(Application.loadedLevelName == "EgyptLevel1") {
					if(currentTile.Row == 0 && currentTile.Col == 4) {
						th.Activate(TutorialType.OSIRIUM);
						th.MarkAsDone(TutorialType.OSIRIUM);
					}
				} else if(Application.loadedLevelName == "EgyptLevel2") {
					if(currentTile.Row == 2 && currentTile.Col == 8) {
						th.Activate(TutorialType.STONE);
						th.MarkAsDone(TutorialType.STONE);
					}
				} else if(Application.loadedLevelName == "EgyptLevel3") {
					if(currentTile.Row == 5 && currentTile.Col == 5) {
						th.Activate(TutorialType.SHOCKWAVE);
						th.MarkAsDone(TutorialType.SHOCKWAVE);
					}
				} else if(Application.loadedLevelName == "EgyptLevel4") {
					if(currentTile.Row == 4 && currentTile.Col == 3) {
						th.Activate(TutorialType.BAD_MOVE);
						th.MarkAsDone(TutorialType.BAD_MOVE);
					}
				} else if(Application.loadedLevelName == "EgyptLevel5") {
					if(currentTile.Row == 11 && currentTile.Col == 7) {
						th.Activate(TutorialType.LIFE_CHOICES);
						th.MarkAsDone(TutorialType.LIFE_CHOICES);
					}
				} else if(Application.loadedLevelName == "EgyptLevel6") {
					if(currentTile.Row == 0 && currentTile.Col == 10) {
						th.Activate(TutorialType.HIGH_PORTAL);
						th.MarkAsDone(TutorialType.HIGH_PORTAL);
					}
				} else if(Application.loadedLevelName == "EgyptLevel8") {
					if(currentTile.Row == 2 && currentTile.Col == 5) {
						th.Activate(TutorialType.TRICKS);
						th.MarkAsDone(TutorialType.TRICKS);
					}
				} else if(Application.loadedLevelName == "EgyptLevel9") {
					if(currentTile.Row == 4 && currentTile.Col == 11) {
						th.Activate(TutorialType.MUMMIES);
						th.MarkAsDone(TutorialType.MUMMIES);
					}
				} else if(Application.loadedLevelName == "EgyptLevel10") {
					if(currentTile.Row == 5 && currentTile.Col == 11) {
						th.Activate(TutorialType.LOW_AMULETS);
						th.MarkAsDone(TutorialType.LOW_AMULETS);
					}
				} else if(Application.loadedLevelName == "AtlanLevel1") {
					if(currentTile.Row == 4 && currentTile.Col == 2) {
						th.Activate(TutorialType.BOULDER);
						th.MarkAsDone(TutorialType.BOULDER);
					}
				} else if(Application.loadedLevelName == "AtlanLevel3") {
					if(currentTile.Row == 3 && currentTile.Col == 12) {
						th.Activate(TutorialType.ANOTHER_BOULDER);
						th.MarkAsDone(TutorialType.ANOTHER_BOULDER);
					}
				} else if(Application.loadedLevelName == "AtlanLevel4") {
					if(currentTile.Row == 14 && currentTile.Col == 8) {
						th.Activate(TutorialType.WEAK_TILE);
						th.MarkAsDone(TutorialType.WEAK_TILE);
					}
				} else if(Application.loadedLevelName == "AtlanLevel6") {
					if(currentTile.Row == 14 && currentTile.Col == 6) {
						th.Activate(TutorialType.WAY_UP);
						th.MarkAsDone(TutorialType.WAY_UP);
					}
				} else if(Application.loadedLevelName == "AtlanLevel9") {
					if(currentTile.Row == 4 && currentTile.Col == 11) {
						th.Activate(TutorialType.CLOSE_AMULET);
						th.MarkAsDone(TutorialType.CLOSE_AMULET);
					}
				} else if(Application.loadedLevelName == "AtlanLevel10") {
					if(currentTile.Row == 13 && currentTile.Col == 14) {
						th.Activate(TutorialType.LAST_AMULETS);
						th.MarkAsDone(TutorialType.LAST_AMULETS);
					} else if(currentTile.Row == 4 && currentTile.Col == 18) {
						th.Activate(TutorialType.MOLEGRA);
						th.MarkAsDone(TutorialType.MOLEGRA);
					} else if(currentTile.Row == 26 && currentTile.Col == 11) {
						th.Activate(TutorialType.BOTTOM_AMULET);
						th.MarkAsDone(TutorialType.BOTTOM_AMULET);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only x and y are compared; z is ignored. For example, a transform at (2.0005, -3) against a
	/// tile at (2, -3) counts as inside.
	/// </summary>
	public bool InTile(StrataTile tile){
		Vector3 digPos = this._transform.position;
		Vector3 tilePos = tile.GetWorldPos();
		return Mathf.Abs(digPos.x - tilePos.x) <= TILE_POS_TOLERANCE && 
			Mathf.Abs(digPos.y - tilePos.y) <= TILE_POS_TOLERANCE;
	}

	// default view in metalevel
    private void CreateDefaultCamera()
    {
        // Tagging it MainCamera lets Camera.main, which CheckHitTile uses for raycasts, find this
        // camera.
        GameObject camRef = new GameObject();
        camRef.tag = "MainCamera";
        camRef.name = "Main Camera";
        camRef.transform.position = new Vector3(0, 0, -10);
        Camera cam = camRef.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5;
        cam.nearClipPlane = 0.3f;
        cam.farClipPlane = 500.0f;
        cam.backgroundColor = new Color(0.41f, 0.41f, 0.41f);
    }

	/// <summary>
	/// The light is placed at the digger's x and y with z replaced by LIGHT_ZPOS, and parented so
	/// it moves with the digger. It is then sized from lightPower and the strata Darkness.
	/// </summary>
	private void CreateLight(){
		// instantiate light
		Vector3 lightPos = _transform.position;
		lightPos = new Vector3(lightPos.x, lightPos.y, Constants.LIGHT_ZPOS);

		GameObject lightPrefab = Resources.Load(LIGHT_PREFAB) as GameObject;
		GameObject tmp = Instantiate(lightPrefab, lightPos, Quaternion.identity)as GameObject;
		tmp.transform.parent = _transform;
		lightSource = tmp.GetComponent<LightSource>();

		// calibrate light
		lightSource.UnmarkAsDeco();
		lightSource.UpdateLightSize(lightPower, currentStrata.Darkness);
		lightSource.ParentTile = currentTile;
	}

	/// <summary>
	/// Busy means falling, jumping or recoiling.
	/// </summary>
	public bool IsBusy(){
		return IsFreeFall() || currentState is RecoilState;
	}

	public bool IsFreeFall() {
		return currentState is FreeFallState || currentState is JumpState;
	}

	/// <summary>
	/// key function of Digger movement. Watches user input and triggers path marking.
	/// </summary>
	private void CheckInput(){
		// Reads the pointer each frame. Mouse-down starts a swipe or clears the path, holding adds
		// tiles under the pointer, and mouse-up commits nextPath and starts moving. Input is
		// ignored during GUI input or while the trap or get-up animation plays.
		if(StrataHUDManager.GUI_INPUT_MODE || IsPlacingTrap()) {
			return;
		}
		// check for camera movement
		if(cameraHandler && cameraHandler.CheckCameraInput()) {
			ClearMovePath();
			ClearNextPath();
			currentState.SetNextState(new IdleState());
			if(targetTile != null)
				targetTile.RemoveMarker(this.gameObject);
			drawMode = PathDrawMode.NONE;
			tapped = false;
			return;
		}
		StrataTile pathTile = null;
		

        // if user is swiping, check for tile appending.
		if(tapped && lockPath == false){
			// Check for touch
			pathTile = CheckHitTile();
			if(pathTile != null) {
				AddTileToPath(pathTile);
			}
		}

		// Check for mouse down
        if(Input.GetMouseButtonDown(0)){
			cameraHandler.follow = false;
            pathTile = CheckHitTile();
            if(pathTile != null){

				// remove marker from previous path
				if(currentState is RecoilState) {
					goalTile = null;
					if(currentState is DigState || currentState is AttackState) {
						EnterState(new IdleState());
					}
					else
						ClearMovePath();
				} else {
					// start swiping
	                tapped = true;
	                ClearNextPath();
	                AddTileToPath(pathTile);

				}
				
            } else {
				
				// clear all paths, reset.
				goalTile = null;
				if(currentState is DigState || currentState is AttackState) {
					EnterState(new IdleState());
				}
				else
					ClearMovePath();


			}
        }
		
        // append path on mouse up
		if(Input.GetMouseButtonUp(0) && tapped){
            // The camera follows according to drawMode, and nextPath is committed before
            // InvokeDiggerMove runs, because InvokeDiggerMove reads movePath and drawMode.
            cameraHandler.StartFollow(drawMode);
            tapped = false;
            AppendNextPath();
			InvokeDiggerMove();
			// set the goal tile marker
			if(movePath.Count > 0) {
				goalTile =	((PathData)movePath[movePath.Count - 1]).tile;
			} else if(drawMode != PathDrawMode.DISTANT_TAP || currentState is IdleState) {
				goalTile = null;
			}
			// Reset after InvokeDiggerMove has read it.
			drawMode = PathDrawMode.NONE;


		}
	}

	/// <summary>
	/// Checks the hit tile by a series of conditions.
	/// </summary>
	/// <returns>The hit tile.</returns>
	private StrataTile CheckHitTile() {
		// Get first object from Raycast, and start the Dig
		RaycastHit[] hits;		
		// Find the object that is being hit at the finger touch position.
		
		hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition));
		
		// Returns the first tile that can be added to a path, or null. The tile must not be
		// permanent, must not loop back onto a marked non-adjacent tile, and while moving must not
		// be an unmarked neighbour of currentTile.
		foreach(RaycastHit hit in hits) {
		
			GameObject hitObj = hit.collider.gameObject;		
			StrataTile tile = hitObj.GetComponent<StrataTile>();
			bool isTag = tile != null;
			if(tile != null) {
                bool prevNextTile;
                // The tile drawn last: the end of nextPath, or the end of movePath when nextPath
                // is empty.
                if(nextPath.Count > 0) {
                    prevNextTile = ((PathData)nextPath[nextPath.Count - 1]).tile == tile;                   
                } else {
                    prevNextTile = (nextPath.Count == 0 && movePath.Count > 0 && ((PathData)movePath[movePath.Count - 1]).tile == tile);
                }

				// case where the tile hit is already in the path
				bool lastAdded = prevNextTile;
                // A tile already marked by this digger is refused unless it was the last one added
                // or touches currentTile, so a swipe cannot cross back over its own path.
                bool isMarked = !lastAdded && tile.IsMarked(this.gameObject) && tile.CheckAdjacency(currentTile) == TileDirection.TILE_NONE;

                // While not idle, an unmarked tile next to currentTile is refused.
                bool invalidTile = !(currentState is IdleState) && !tile.IsMarked(this.gameObject) && tile.CheckAdjacency(currentTile) != TileDirection.TILE_NONE;
				// can't add a permanent marker, so set this as an invalid marker
				if(tile.Permanent){
					tile.AddInvalidMarker();
				}
			
				if(tile.Permanent || isMarked || invalidTile){
					tile = null;
				}
			}

			// The first hit carrying a StrataTile ends the search, even when that tile was
			// refused, so tiles further along the ray are never considered.
			if(isTag){
				return tile;
			}
			
		}
		return null;
	}

	//----------getters and setters------------
	public int Jump{
		get {return jump;}
		set {jump = value;}
	}

	public StrataTile CurrentTile{
		get {return currentTile;}
		set {currentTile = value;}
	}

	public int DigSpeed {
		get {return digSpeed;}
		set {digSpeed = value;}
	}

	public int DigPower {
		get {return digPower;}
		set {digPower = value;}
	}

	/// <summary>
	/// The setter refreshes the durability HUD outside meta levels. ApplyDamage writes the field
	/// directly and updates the HUD itself.
	/// </summary>
	public int Durability {
		get {return durability;}
		set {
			durability = value;
			if(currentStrata != null && !currentStrata.metaLevel) {
				Singleton<GameManager>.Instance.StrataHud.UpdateDurability((float)durability / (float)maxDurability);
			}
		}
	}

	public int MaxDurability {
		get {return maxDurability;}
		set { maxDurability = value;}
	}

	public int MoveSpeed{
		get {return moveSpeed;}
		set {moveSpeed = value;}
	}

	public TileDirection MoveDirection{
		get {return moveDirection;}
		set {moveDirection = value;}
	}

    public StrataTile TargetTile {
        get { return targetTile; }
        set { targetTile = value; }
    }

	public int LightPower {
		get {return lightPower;}
		set {lightPower = value;}
	}

	public StrataTile GoalTile {
		get {return goalTile;}
		set {goalTile = value;}
	}

	public tk2dSpriteAnimator Anim {
		get {return anim;}
	}

	public int Sneak {
		get {return sneak;}
		set {sneak = value;}
	}

	/// <summary>
	/// Both Hp and MaxHp refresh the life bar with hp / maxHp whenever a StrataHud exists.
	/// </summary>
	public int Hp {
		get {return hp;}
		set {
			hp = value;
			if( Singleton<GameManager>.Instance.StrataHud ) {
				Singleton<GameManager>.Instance.StrataHud.UpdateLifeBar((float)hp/(float)maxHp);
			}
		}
	}

	public Monster MonsterAttr {
		get {return monster;}
	}

	public InventoryHandler Inventory {
		get {return inventory;}
	}

	public TrapHandler Traps {
		get {return traps;}
	}

	public EquipmentHandler Equipment {
		get {return equipment;}
	}

	public int MaxHp {
		get {return maxHp;}
		set {
			maxHp = value;
			if( Singleton<GameManager>.Instance.StrataHud ) {
				Singleton<GameManager>.Instance.StrataHud.UpdateLifeBar((float)hp/(float)maxHp);
			}
		}
	}

	public LightSource LightStat {
		get {return lightSource;}
	}

	public CharacterState CurrentState {
        get {
            return currentState;
        }
	}
	
	public CameraHandler CamHandler {
		get {return cameraHandler;}
	}

    // allow controllers to influence digger movement
    ArrayList AbsolutePath {
        get {
            if(monster == null) {
                return movePath;
            }
            return monster.MovePath;
        }
    }

	/// <summary>
	/// Switches state. Nothing changes while a trap is being placed or after DeathState has been
	/// entered, which makes death final.
	/// </summary>
	public void EnterState(CharacterState state){
        if(IsPlacingTrap() || currentState is DeathState) {
            return;
        }
        // prevent any all clicks during these states
        if(IsFreeFall()) {
            tapped = false;
            ClearNextPath();
        }
		// The old state gets OnNextState and the old animation's completion callback is removed
		// before the new state's Init.
		if(currentState != null)
			currentState.OnNextState();
		
		// nullify animation events from the previous playing animation
		anim.AnimationCompleted = null;
		currentState = state;
		currentState.Init(this);
		if(monster != null) {
			// An idle monster that is free to move, standing on a tile that cannot fall and with
			// an empty path, immediately picks a target and re-enters MoveState through a nested
			// call. ResolveChangeState still receives the state originally passed in.
			if(IsIdle() && !monster.ForcedIdle && !currentTile.CanFall() &&  monster.GetPath().Count == 0) {
				GetNextTargetTile();
				EnterState(new MoveState());
			}
			monster.ResolveChangeState(state);
		}
	}

	/// <summary>
	/// Creates the new path to the given destination tile.
	/// </summary>
	public void CreateNewPath(StrataTile tile) {
		// Removes the current target marker and uncommitted drawing, then asks the strata to fill
		// nextPath toward tile.
		ClearNextPath();
		if(targetTile != null) {
			targetTile.RemoveMarker(this.gameObject);
		}
		
		StrataTile pathStartTile = currentTile;
		// add nextpath on here
		if(nextPath.Count > 0) {
			pathStartTile = ((PathData)nextPath[nextPath.Count - 1]).tile;
		}
		currentStrata.GetPath(this, nextPath, pathStartTile, tile);

	}

    /// <summary>
    /// This method is intended to be called only when the
    /// digger is at the center of the tile to start next move.
    /// This is the general method to use when beginning a setup for
    /// the next digger move.
    /// </summary>
    public void InvokeDiggerMove() {
        // Starts the next step once the character is centred on a tile. It faces along the path,
        // then tries to schedule a move or dig.
        UpdateRotation();

        // From idle, the head of the path is taken and a move or dig is scheduled if one exists.
        if(currentState is IdleState) {
            GetNextTargetTile();
            if(CheckDiggerNextState())
                return;
        }
        // A distant tap made while busy only schedules idle; the stored goalTile is reached later.
        if(drawMode == PathDrawMode.DISTANT_TAP) {
            currentState.SetNextState(new IdleState());
            return;
        }
        // only get next target tile for non-swipe modes
        if(drawMode == PathDrawMode.NONE) {
            GetNextTargetTile();
        }

		CheckDiggerNextState();
    }

	/// <summary>
	/// Checks the digger next state. This method triggers the digger to actually move to the next tile. It also triggers digging.
	/// </summary>
	public bool CheckDiggerNextState() {
		// Returns true when a next state was scheduled. Queued steps give MoveState. Otherwise a
		// targetTile with TilePower above 0 gives a single dig and one without gives a move; no
		// target gives false.
		if(movePath.Count > 0) {
			currentState.SetNextState(new MoveState());
			return true;
		}

		if(targetTile != null) {

			if(targetTile.TilePower > 0) {
				DigState ds = new DigState();
				ds.MarkAsSingleDig();
				currentState.SetNextState(ds);
			}
			else
				currentState.SetNextState(new MoveState());
			return true;
		}

		return false;
	}

    /// <summary>
    /// Sets targetTile and moveDirection for the next step. Reaching goalTile clears it, and a
    /// monster that has idles rolls a forced idle.
    /// </summary>
    public void GetNextTargetTile() {
        // clear path on reaching destination
        if(goalTile != null && goalTile == currentTile) {
            goalTile = null;
            // roll idle for the monster
            if(monster && monster.hasIdle) {
				monster.RollForcedIdle();
            }
        }

        if(monster != null) {
            // Monsters take their step from their own path. A target that is neither currentTile
            // nor adjacent is only logged, unless jumping.
            PathData moveData = monster.GetNextTargetPath();
			targetTile = moveData.tile;
			moveDirection = moveData.direction;
			if(!(currentState is JumpState) && targetTile != null && targetTile != currentTile &&
				targetTile.CheckAdjacency(currentTile) == TileDirection.TILE_NONE) {
				Debug.Log("Non-adjacent target tile: " + gameObject.name + " "+
					targetTile.ToString() + " "+currentTile.ToString());
			}
            return;
        }

        // very important sanity check
        if(lockPath)
            return;
        
        // The player takes the step from the front of movePath; with an empty path, idle is
        // scheduled.
        if(movePath.Count > 0) {
            PathData nextPd = (PathData)movePath[0];
            targetTile = nextPd.tile;
            moveDirection = nextPd.direction;
            movePath.RemoveAt(0);
        } else {

			currentState.SetNextState(new IdleState());
        }
    }

    /// <summary>
    /// Unmarks every drawn tile and empties nextPath; movePath is untouched.
    /// </summary>
    public void ClearNextPath() {
        foreach(PathData pd in nextPath)
            pd.tile.RemoveMarker(this.gameObject);
		nextPath.Clear();
    }

    /// <summary>
    /// Moves all drawn steps to the end of movePath in order, with lockPath held so no step is
    /// taken mid-copy.
    /// </summary>
    public void AppendNextPath() {
        lockPath = true;
        for(int i = 0; i < nextPath.Count; i++) {
            movePath.Add(nextPath[i]);
        }
        nextPath.Clear();
        lockPath = false;
    }

	/// <summary>
	/// Clears the move path.
	/// </summary>
	public void ClearMovePath(){
        // Monsters clear their own path instead of movePath.
        if(monster != null) {
            monster.ClearMovePath();
            return;
        }
		// ignore jump state
		if(currentState is JumpState) {
			// In a jump the head of the path is first taken as targetTile, which keeps that tile's
			// marker.
			GetNextTargetTile();
		}
		
        foreach(PathData pd in movePath) {
			pd.tile.RemoveMarker(this.gameObject);
		}
		movePath.Clear();
	}

    /// <summary>
    /// Finds the first path step that would fall and reroutes from there. The step must be on a
    /// tile that can fall, with an unmarked tile below, and must not be entered moving north. The
    /// local currentTile hides the field inside this loop.
    /// </summary>
    public void TrimPath() {
        lockPath = true;
        for(int index = 0; index < movePath.Count; index++) {
            StrataTile currentTile = ((PathData)movePath[index]).tile;
            TileDirection currentDirection = ((PathData)movePath[index]).direction;
            StrataTile nextTile = currentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
            if(currentTile.CanFall() && !nextTile.IsMarked(this.gameObject) && 
                currentDirection != TileDirection.TILE_NORTH) {
                // found a weak tile, get new path
                GetFallPath(nextTile, index + 1);
                break;
            }
        }
        lockPath = false;
    }

    /// <summary>
    /// Replaces movePath from startIndex onward with a straight fall from startTile and a route
    /// from the landing tile back to the old goal. It needs movePath to be non-empty.
    /// </summary>
    public void GetFallPath(StrataTile startTile, int startIndex) {
        StrataTile refTile = startTile;
        // The old goal is read before ClearPathFrom removes it.
        StrataTile oldGoal = ((PathData)movePath[movePath.Count - 1]).tile;
        ClearPathFrom(startIndex);
        for(; refTile.CanFall(); refTile = refTile.GetAdjacentTile(TileDirection.TILE_SOUTH)) {
            refTile.AddMarker(this.gameObject);
            movePath.Add(new PathData(refTile, TileDirection.TILE_SOUTH));
        }
        // The first tile that cannot fall is the landing tile and is also added as a south step.
        refTile.AddMarker(this.gameObject);
        movePath.Add(new PathData(refTile, TileDirection.TILE_SOUTH));

        // The strata pathfinder continues movePath from the landing tile to the old goal. TrimPath
        // then checks the new route for further falls, recursing until no step falls.
        currentStrata.GetPath(this, movePath, refTile, oldGoal);
        TrimPath();
    }

    /// <summary>
    /// Re-plans toward goalTile after an interruption. A monster just moves on unless it is in a
    /// forced idle.
    /// </summary>
    public void ResumePath() {
        if(monster != null) {
            if(!monster.ForcedIdle) {
                GetNextTargetTile();
                EnterState(new MoveState());
            }
            return;
        }
        // A failed search abandons the goal.
        if(!AStarPathFinder.FindPath(this, nextPath, currentTile, goalTile, 10, true)) {
            goalTile = null;
            return;
        }
        // A route made only of north steps counts as no move. For example, [N, N] gives up and
        // goes idle, while [N, E] is committed and started.
        bool hasMove = false;
        foreach(PathData pd in nextPath) {
            if(pd.direction != TileDirection.TILE_NORTH) {
                hasMove = true;
                break;
            }
        }
        if(hasMove) {
            AppendNextPath();
            InvokeDiggerMove();
            return;
        }
        goalTile = null;
        ClearNextPath();
		EnterState(new IdleState());

    }

    /// <summary>
    /// Unmarks and removes every step from index to the end. index must lie between 0 and
    /// movePath.Count; Count itself removes nothing.
    /// </summary>
    public void ClearPathFrom(int index) {
        for(int i = index; i < movePath.Count; i++) {
            ((PathData)movePath[i]).tile.RemoveMarker(gameObject);
        }
        movePath.RemoveRange(index, movePath.Count - index);
    }

    /// <summary>
    /// Adds a tile to path.
    /// </summary>
    /// <param name="tile">Tile.</param>
	private void AddTileToPath(StrataTile tile){
		if(tile.IsMarked(this.gameObject)) {
			return;
		}
        
        // Tapping one's own tile attacks an enemy standing there; otherwise nothing happens.
        if(currentTile == tile) {
            if(tile.HasEnemy(this)) {
                ClearMovePath();
                targetTile = tile;
				tile.AddMarker(this.gameObject);
                currentState.SetNextState(new AttackState());
            }
            return;
        }

        StrataTile refTile = null;
        TileDirection tileDir = TileDirection.TILE_NONE;
        // first process next paths
        if(nextPath.Count > 0) {
            refTile = ((PathData)nextPath[nextPath.Count - 1]).tile;
            tileDir = refTile.CheckAdjacency(tile);
            // check if we are adding to the existing nextpath
            if(tileDir != TileDirection.TILE_NONE) {
                // Each branch refuses the tile with an invalid marker once movePath and nextPath
                // together hold TILE_NUM_THRESHOLD steps.
                if(movePath.Count + nextPath.Count >= Constants.TILE_NUM_THRESHOLD) {
                    tile.AddInvalidMarker();
                    return;
                }
                drawMode = PathDrawMode.SWIPE_NEW;
                PathData pd = new PathData(tile, tileDir);
                tile.AddMarker(this.gameObject);
                if(monster == null) {
                    // SetMarkerDirection must run before pd is added, because it uses the current
                    // path end as the previous step.
                    SetMarkerDirection(pd);
                }
                nextPath.Add(pd);
                UpdatePathEnd();
                cameraHandler.FollowTile((tile).gameObject);
                return;
            }
        }
        // process move paths
        if(movePath.Count > 0) {
            refTile = ((PathData)movePath[movePath.Count - 1]).tile;
            tileDir = refTile.CheckAdjacency(tile);
        } else {
            // if no moving path exists, use marked target tile
            refTile = targetTile;
            if(refTile != null) {
                tileDir = refTile.CheckAdjacency(tile);
            }
        }
        if(tileDir != TileDirection.TILE_NONE) {
            if(movePath.Count + nextPath.Count >= Constants.TILE_NUM_THRESHOLD) {
                tile.AddInvalidMarker();
                return;
            }
            drawMode = PathDrawMode.SWIPE_APPEND;
            PathData pd = new PathData(tile, tileDir);
            tile.AddMarker(this.gameObject);
            if(monster == null) {
                SetMarkerDirection(pd);
            }
            movePath.Add(pd);
            UpdatePathEnd();
            cameraHandler.FollowTile((tile).gameObject);
            // set bool to DigState to know that this will require a double dig
            if(currentState is DigState)
                ((DigState)currentState).UnmarkSingleDig();

			return;
        }
        // check from the current tile
        refTile = currentTile;
        tileDir = refTile.CheckAdjacency(tile);
        
        // Starting beside currentTile replaces the whole plan. The committed path, goal and target
        // marker are dropped and a new drawing begins.
        if(nextPath.Count == 0 && tileDir != TileDirection.TILE_NONE) {
            if(movePath.Count + nextPath.Count >= Constants.TILE_NUM_THRESHOLD) {
                tile.AddInvalidMarker();
                return;
            }
            PathData pd = new PathData(tile, tileDir);
            tile.AddMarker(this.gameObject);
            if(monster == null) {
                SetMarkerDirection(pd);
            }
            nextPath.Add(pd);
            UpdatePathEnd();
            cameraHandler.FollowTile((tile).gameObject);
            // switch to swiping if adding on top of initial dig
            drawMode = PathDrawMode.SWIPE_NEW;
            ClearMovePath();
            goalTile = null;
			if(!(currentState is IdleState))
            	EnterState(new IdleState()); // syncs transform
			if(targetTile != null)
	            targetTile.RemoveMarker(this.gameObject);
            return;
        } else if(drawMode == PathDrawMode.NONE) {
            ClearMovePath();
			if(targetTile != null) {
                targetTile.RemoveMarker(this.gameObject);
			}
            drawMode = PathDrawMode.DISTANT_TAP;
            // do the A* pathing
            if(currentState is IdleState) {
                // A route that exceeds the step limit is discarded; an unreachable tile is marked
                // invalid.
                if(AStarPathFinder.FindPath(this, nextPath, currentTile, tile, 
                    10, true) == true)
                {
                    
                    if(movePath.Count + nextPath.Count >= Constants.TILE_NUM_THRESHOLD) {
                        ClearNextPath();
                        tile.AddInvalidMarker();
                        return;
                    }
                    cameraHandler.FollowTile((tile).gameObject);
                } else {
                    tile.AddInvalidMarker();
                }
            } else {
                // While busy, no route is searched. The tile is stored as goalTile and path taking
                // is locked.
                lockPath = true;
                goalTile = tile;
            }
        }
	}

	/// <summary>
	/// Exposes the visible tiles based on the light source of the digger.
	/// </summary>
	public void ExposeVisibleTiles(){
		// Meta levels and characters without a light expose nothing.
		if(lightSource == null || currentStrata.metaLevel) { 
			return;
		}
		
		// Old lit tiles are cleared, then light spreads from currentTile in a coroutine, so tiles
		// may be lit after this method returns.
		lightSource.ClearLitTiles();

		StaticCoroutine.DoCoroutine(
			LightPropagator.PropagateLight(lightSource, currentTile)
			);

	}

    /// <summary>
    /// Copies the gradient settings of a reference tile sprite and tints the character grey by
    /// lightPercentage, keeping alpha at 1. For example, 0.5 gives colour (0.5, 0.5, 0.5, 1).
    /// </summary>
    public void ApplyLighting(tk2dSprite refSprite, float lightPercentage) {
        sprite.GradientMode = refSprite.GradientMode;
		sprite.Vertical = refSprite.Vertical;
		sprite.SourceValue = refSprite.SourceValue;
		sprite.DestValue = refSprite.DestValue;
		sprite.color = new Color(lightPercentage, lightPercentage, lightPercentage, 1.0f);
    }

	public void RestoreLightByPercentage(float percent){
		if(lightSource != null) {
			lightSource.RestoreLight(percent);
		}
	}

	/// <summary>
	/// Faces toward the first path step in a different column. A path that stays in the same
	/// column, or an empty path, gives TILE_NONE and leaves the facing unchanged.
	/// </summary>
	public void UpdateRotation() {
        TileDirection direction = TileDirection.TILE_NONE;
        ArrayList path = movePath;
        if(monster != null) {
            path = monster.GetPath();
        }
        foreach(PathData pd in path) {
            if(currentTile.Col < pd.tile.Col) {
                direction = TileDirection.TILE_EAST;
                break;
            } else if(currentTile.Col > pd.tile.Col) {
                direction = TileDirection.TILE_WEST;
                break;
            }
        }
        UpdateRotation(direction);
	}

	public void UpdateRotation(TileDirection direction) {
		if(direction == TileDirection.TILE_EAST) {
			sprite.FlipX = false;
		} else if(direction == TileDirection.TILE_WEST) {
			sprite.FlipX = true;
        }
        // set marker flip for monsters
        if(monster != null) {
            // Monster markers are flipped opposite to the sprite's FlipX.
            monster.FlipMarkers(!sprite.FlipX);
        }
	}

    public void PlayAnim(string name, bool hasFps = false, float fps = 30) {
        PlayAnim(anim.GetClipByName(name), hasFps, fps);
    }

	public void PlayAnim(tk2dSpriteAnimationClip clip, bool hasFps, float fps){
        if(anim == null) {
            Debug.Log("No Animator for " + gameObject.name);
            return;
        }
        if(clip == null) {
            Debug.Log(gameObject.name + " - No animation with the specified name: " + name);
            return;
        }
        // A clip already playing is not restarted, except in dig and attack states, which replay
        // it from frame 0 on every call.
        if(!anim.IsPlaying(clip.name) || currentState is DigState || currentState is AttackState) {
            anim.Resume();
            if(hasFps) {
                anim.Play(clip, 0, fps);
            }
            else {
                anim.PlayFrom(clip, 0);
            }
            // Animation frame events are routed to AnimationEventHandler, which plays sounds
            // through AnimSoundHandler.
            anim.AnimationEventTriggered = AnimationEventHandler;
        }		
	}

	public bool IsIdle() {
		return currentState != null && currentState is IdleState;
	}

    public bool IsEnemy(Digger digger) {
        // True only when exactly one side is a monster; two monsters, or two players, are never
        // enemies.
        return (monster == null && digger.MonsterAttr != null) || (monster != null && digger.MonsterAttr == null);
    }

    /// <summary>
    /// Digger applys damage to digger or monster.
    /// </summary>
    /// <param name="digger">Digger.</param>
    public void ApplyDamage(Digger digger) {
        // A hit from a monster whose DigPower is at least the player's durability is recorded as a
        // kill before the damage is applied. For example, durability 3 and DigPower 3 set killed,
        // so the death below skips the died event.
        if(IsEnemy(digger)) {
            if(monster == null && digger.DigPower >= Durability) {
				GAHelper.PushKilledEvent("Monster");
                AchievementManager.PostKillerProgress("Monster");
                killed = true;
            }
            ApplyDamage(digger.DigPower);
        }
    }

    public void ApplyDamage(int damage) {
        if(monster == null) {
            // Damage is ignored once a dead player is at 0 durability, or once a monster's hp is
            // 0.
            if(durability == 0 && currentState is DeathState)
                return;
            durability -= damage;
        } else {
            if(hp == 0)
                return;
            hp -= damage;
        }
		// blood spurt
		EffectsManager.BloodSpurtInstant (this.gameObject);

        if(monster == null) {
            // The player's previous blink is stopped and the colour is reset to white before a new
            // blink of six loops toward clear.
            if(blinkTweener != null) {
                blinkTweener.Kill();
                sprite.color = Color.white;
            }
            blinkTweener = HOTween.To(sprite, Constants.DIGGER_BLINK_DURATION, new TweenParms().Prop ("color", Color.clear).Loops(6, LoopType.Yoyo));
            Singleton<GameManager>.Instance.StrataHud.UpdateDurability((float)durability / (float)maxDurability);
			StaticCoroutine.DoCoroutine(EffectsManager.HealthBar(this.gameObject, maxDurability, durability, false));
        }
        else {
            monster.ResolveAlert(null);
			StaticCoroutine.DoCoroutine(EffectsManager.HealthBar(this.gameObject, maxHp, hp, true));

            // The monster's colour is restored from the tile below, or from the tile above when
            // there is no tile below, both before the red blink and when it completes.
            StrataTile colorRefTile = currentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
            if(colorRefTile == null) {
                colorRefTile = currentTile.GetAdjacentTile(TileDirection.TILE_NORTH);
            }

			// reset the color of the monster before blinking again
			if(blinkTweener!=null) {
				blinkTweener.Kill();
				ApplyLighting(colorRefTile.SpriteRef, colorRefTile.SpriteRef.color.r);
			}

            sprite.AlphaMode = false;
            sprite.GradientMode = false;
            blinkTweener = HOTween.To(sprite, Constants.MONSTER_BLINK_DURATION, new TweenParms().Prop ("color", Color.red).Loops(2, LoopType.Yoyo).OnComplete(
				delegate() {
					ApplyLighting(colorRefTile.SpriteRef, colorRefTile.SpriteRef.color.r);
				}	
			));
        }
        // && binds tighter than ||, so this reads as (player with durability <= 0) or (monster
        // with hp <= 0). Both values are clamped to 0 and the character leaves its tile.
        if(durability <= 0 && monster == null || hp <= 0 && monster != null) {
            durability = 0;
            hp = 0;
            currentTile.RemoveOccupant(this.gameObject);
            if(monster != null) {
                currentStrata.ResolveQuests(QuestType.KILL_QUEST);
                monster.ResolveTreasure();
				StaticCoroutine.DoCoroutine(EffectsManager.EnemyDeath(this.gameObject));
                AchievementManager.PostKillProgress(monster.MType);
            }
            else {
				// The died event is skipped for deaths already reported as kills, and the flag is
				// reset for the next life.
				if(!killed)	{
					GAHelper.PushDiedEvent();
				}
				killed = false;
                blinkTweener.Kill();
                EnterState(new DeathState());
            }
        }
    }

    /// <summary>
    /// Called on the camera, used for restarting the level.
    /// </summary>
    public void Restart() {
		// Restores full health, clears the save and reloads the temporary data, then resets the
		// manager, tutorial markers and rewards. It then reloads the current scene with a 2 second
		// fade.
		StrataHUDManager.SHOW_RESTART_MESSAGE = true;

        currentStrata.saveTimer = null;
        durability = maxDurability;
        hp = maxHp;
        Singleton<GameManager>.Instance.SaveUtil.ClearSaveData();
        Singleton<GameManager>.Instance.SaveUtil.LoadTempData();
        Singleton<GameManager>.Instance.UnmarkAsInitialized();
        Singleton<GameManager>.Instance.tutorialHandler.ClearMarkers();
        Singleton<GameManager>.Instance.ClearRewards();
        GameManager.FadeTransition(Application.loadedLevelName, 2f);
    }

    public void PrintCurrentState() {
        Debug.Log(currentState.ToString());
        if(targetTile != null)
            Debug.Log(targetTile.gameObject.name);
        Debug.Log("Move Direction: " + moveDirection.ToString());
    }

    public void Pause() {
        // Pausing stops state updates and the animation only; Update still reads input and updates
        // equipment and traps.
        paused = true;
        anim.Pause();
    }

    public void Resume() {
        anim.Resume();
        paused = false;
    }

    public int GetPathCount() {
        if(monster == null) {
            return movePath.Count;
        }
        return monster.GetPathCount();
    }

    public int GetNextPathCount() {
        return nextPath.Count;
    }

    /// <summary>
    /// Returns the next step without removing it, or a PathData with a null tile and TILE_NONE when
    /// the path is empty.
    /// </summary>
    public PathData PeekNextMove() {
        ArrayList path = AbsolutePath;
        if(path == null || path.Count == 0) {
            return new PathData(null, TileDirection.TILE_NONE);
        }
        return (PathData) path[0];
    }

    /// <summary>
    /// Tweens this character onto tile and occupies it. If that tile can fall, the character drops
    /// south. Otherwise a player attacker is sent moving into the tile just vacated by this
    /// character.
    /// </summary>
    private void ResolveRecoil(StrataTile tile, Digger digger) {
		EffectsManager.MotionTween(this.gameObject, tile.GetWorldPos(), Constants.ATTACK_RECOIL_SPEED);
        UpdateCurrentTile(tile);
        // if our last-stop tile is weak, fall down
        if(currentTile.CanFall()) {
            if (targetTile != null) {
                targetTile.RemoveMarker(this.gameObject);
            }
			targetTile = currentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
            moveDirection = TileDirection.TILE_SOUTH;
            EnterState(new FreeFallState());
        } else if(digger.MonsterAttr == null) { 
            // reroute the digger to the attacked tile
            digger.ClearMovePath();
            digger.TargetTile = currentTile;
            digger.EnterState(new MoveState());
        }
    }

	/// <summary>
	/// Reads the facing from the sprite: flipped means west, otherwise east.
	/// </summary>
	public TileDirection GetHorizontalDirection(){
        return sprite.FlipX ? TileDirection.TILE_WEST : TileDirection.TILE_EAST;
	}

	private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum) {
		StaticCoroutine.DoCoroutine(AnimSoundHandler.PlaySound(animator, clip, frameNum));
	}

	/// <summary>
	/// Spawns a pooled dirt puff at the bottom centre of the tile sprite's bounds, defaulting to
	/// currentTile, and destroys it after 3 seconds.
	/// </summary>
	public void SpawnPuff(StrataTile tile = null) {
		if(tile == null) {
			tile = currentTile;
		}
		Bounds bounds = tile.SpriteRef.GetComponent<Renderer>().bounds;
		Vector3 temp1 = bounds.min;
		Vector3 temp2 = bounds.max;
		Vector3 spawnPos = new Vector3((temp1.x + temp2.x)/2, temp1.y, temp1.z);
		GameObject prefab = PoolManager.Pools["Markers"].prefabs["TileDirtPuff"].gameObject;
		GameObject puff = Singleton<GameManager>.Instance.InstantiatePrefab("Markers",
			prefab.gameObject, spawnPos, Quaternion.identity);
		Singleton<GameManager>.Instance.DestroyInstance("Markers", puff, 3.0f);
	}

	/// <summary>
	/// Uses the previous step as the reference: the end of nextPath, else the end of movePath, else
	/// the step from currentTile to targetTile. With none of these, the new marker just shows the
	/// path-end sprite.
	/// </summary>
	public void SetMarkerDirection(PathData pd){
		PathData refPd = new PathData(currentTile, TileDirection.TILE_NONE);
		if(nextPath.Count > 0) {
			refPd = (PathData)nextPath[nextPath.Count - 1];
		} else if(movePath.Count > 0) {
			refPd = (PathData)movePath[movePath.Count - 1];
		} else if(targetTile != null) {
			refPd = new PathData(targetTile, currentTile.CheckAdjacency(targetTile));
		} else {
            pd.tile.Marker.GetComponent<tk2dSprite>().SetSprite(Constants.PATHEND_SPRITE_MARK);
            return;
		}
		SetMarkerDirection(refPd, pd);
	}

	/// <summary>
	/// Sets the direction of the incoming path data.
	/// </summary>
	/// <param name="pd">Pd.</param>
	public void SetMarkerDirection(PathData refPd, PathData pd) {
		// East steps leave the new marker's rotation as it is; west, north and south rotate it
		// 180, 90 and -90 degrees.
		GameObject thisMarker = pd.tile.Marker;
		switch(pd.direction) {
            case TileDirection.TILE_WEST:
                thisMarker.transform.localEulerAngles = new Vector3(0, 0, 180);
				break;
            case TileDirection.TILE_NORTH:
                thisMarker.transform.localEulerAngles = new Vector3(0, 0, 90);
				break;
            case TileDirection.TILE_SOUTH:
                thisMarker.transform.localEulerAngles = new Vector3(0, 0, -90);
				break;
		}

		GameObject refMarker = refPd.tile.Marker;
		// A turn turns the previous marker into a curve oriented by flips and rotation. For
		// example, NORTH then EAST gives FlipY with 90 degrees. A straight step makes the previous
		// marker an arrow with the new marker's rotation.
		if(refPd.direction != TileDirection.TILE_NONE && refPd.direction != pd.direction) {
			refMarker.transform.localEulerAngles = Vector3.zero;
			tk2dSprite sprite = refMarker.GetComponent<tk2dSprite>();
			sprite.FlipX = false;
			sprite.FlipY = false;
            sprite.SetSprite(Constants.CURVE_SPRITE_MARK);
			if(pd.direction == TileDirection.TILE_EAST) {
				if(refPd.direction == TileDirection.TILE_NORTH) {
					sprite.FlipY = true;
					refMarker.transform.localEulerAngles = new Vector3(0, 0, 90);
				} else if(refPd.direction == TileDirection.TILE_SOUTH) {
					refMarker.transform.localEulerAngles = new Vector3(0, 0, -90);
				}
			} else if(pd.direction == TileDirection.TILE_WEST) {
				if(refPd.direction == TileDirection.TILE_NORTH) {
					refMarker.transform.localEulerAngles = new Vector3(0, 0, 90);
				} else if(refPd.direction == TileDirection.TILE_SOUTH) {
					sprite.FlipY = true;
					refMarker.transform.localEulerAngles = new Vector3(0, 0, -90);
				}
			} else if(pd.direction == TileDirection.TILE_NORTH) {
				if(refPd.direction == TileDirection.TILE_WEST) {
					sprite.FlipX = true;
				}
			} else if(pd.direction == TileDirection.TILE_SOUTH){
				if(refPd.direction == TileDirection.TILE_EAST) {
					sprite.FlipY = true;
				} else if(refPd.direction == TileDirection.TILE_WEST) {
					sprite.FlipX = true;
					sprite.FlipY = true;
				}
			}
		} else if(refPd.tile.Marker != null){
			refPd.tile.Marker.GetComponent<tk2dSprite>().SetSprite(Constants.ARROW_SPRITE_MARK);
			refPd.tile.Marker.transform.localEulerAngles = thisMarker.transform.localEulerAngles;
		}
	}

	/// <summary>
	/// Gives the path-end sprite to the last tile of nextPath, or of movePath when nextPath is
	/// empty.
	/// </summary>
	public void UpdatePathEnd() {
		if(nextPath.Count > 0) {
            ((PathData)nextPath[nextPath.Count - 1]).tile.Marker.GetComponent<tk2dSprite>().SetSprite(Constants.PATHEND_SPRITE_MARK);
		}
        else if(movePath.Count > 0) {
            ((PathData)movePath[movePath.Count - 1]).tile.Marker.GetComponent<tk2dSprite>().SetSprite(Constants.PATHEND_SPRITE_MARK);
		}
	}
    public bool IsPlacingTrap() {
        // True while a clip is set and either the "Trap" or the "Get Up" animation is playing;
        // CheckInput and EnterState both stop while it is true.
        return anim.CurrentClip != null && !(!anim.IsPlaying("Trap") && !anim.IsPlaying("Get Up"));
    }

}
