using UnityEngine;

/// <summary> Contains constant information that may be needed throughout the game. We partition by general use and feature specifics.</summary>
public class Constants
{
	public Constants ()
	{
	}
	//develop constants
	public static bool SAVE_ENABLED = true;
	public static bool WIPE_BUTTON_ENABLED = false;  //wipe button at home to wipe out data
	public static bool TEST_ITEMS_ENABLED = true; //test with full 64 lamps and items for trap, time, sonar
	public static bool ON_SCREEN_DEBUG = false;
	
	public static int FPS = 60;

	public const string POOL_MARKERS = StringsFactory.POOL_MARKERS;
	
	public static bool ON_SCREEN_RESOURCE = false; //shake resources on screen to test
	public static bool ON_SCREEN_HINT = false; //testmode, spawns hints on screen for us
	
	//for cleaner level design in scene view, hide Strata HUDs none active ones
	public static bool HIDE_STRATA_HUD = false;
	
	//general constants
	public static string DECO_PARENT_NAME = "Deco"; //needed for colliders in all decorations
	public static float TILE_ZPOS = 0f;
	/// <summary>
	/// Used as a large count so edge tiles are destroyed without resetting; keep any new use
	/// sparing so it stays larger than normal tile values.
	/// </summary>
	public static int EDGE_TILE_MODIFIER = 30; //max int, used mostly for edge tiles, destroyed no reset, may need it for others but use sparingly
	
	//gameplay constants
	
	//for great escape, fail a overload check if less than items needed in global
	//diamond mine, ignore items needed
	public static int GUESS_CHECK_NUM = 25;

	//how many actively created hint tiles exist at a time
	//999 = as many as found in puzzle
	//on easiest levels we may want 999
	public static int HINT_TILE_NUM = 15;

	/// <summary>
	/// Seconds between saves when SAVE_ENABLED is on; 30 means at most about half a minute of
	/// progress can be lost.
	/// </summary>
	public static float SAVE_FREQUENCY = 30f;
	
	//---------
	//TILE DIG
	//---------
	
	//		FALLING
	//default tile interval
	public static Vector2 DEFAULT_INTERVAL = new Vector2(0.425f, 0.425f);
	//tile connected check delay after dig to let tiles fall
	public static float FALL_WAIT_TIME = 2f;
	public static float CHAIN_DMG_WAIT_TIME = 0.1f;
	public static float TILE_FALL_SPEED = 1.5f;
	//MULTIPLIER value how much we multiply time between tile each neighboring tile
	public static float TILE_FALL_MULTIPLIER = 0.2f;

	//		IDLE2 TIMER
	public static float MIN_IDLE2_WAIT = 4f;
	public static float MAX_IDLE2_WAIT = 10f;

	//		DIGGING
	public static bool DEBUG_TILE_DIG = false;
	public static float DIG_BASE_SPEED = 0.5f;
	/// <summary>
	/// Deducted per unit of depth to speed up digging; at 0.02 each unit takes 2% off
	/// DIG_BASE_SPEED.
	/// </summary>
	public static float DIG_UNIT_DEDUCTION = 0.02f; //to determine speed up percentage for depth

	//		ATTACKING
	public static bool DEBUG_ATTACK = false; //disable for monster attacks
	public static float ATTACK_BASE_SPEED = 0.8f;
	/// <summary>
	/// Same idea as DIG_UNIT_DEDUCTION but for attacks, 5% per unit off ATTACK_BASE_SPEED.
	/// </summary>
	public static float ATTACK_UNIT_DEDUCTION = 0.05f;
	public static float ATTACK_RECOIL_SPEED = 1f; //for monster attack recoil 1f is default
	public static float DIGGER_BLINK_DURATION = 0.075f;
	public static float MONSTER_BLINK_DURATION = 0.225f;
	
	//		WALKING
	public static float WALK_BASE_SPEED = 3.58f;
	/// <summary>
	/// Derived at load from WALK_BASE_SPEED, so with 3.58 this is about 0.107; editing the base
	/// moves this too.
	/// </summary>
	public static float WALK_FASTEST_SPEED = 0.03f * WALK_BASE_SPEED;
	public static float WALK_UNIT_DEDUCTION = 0.03f;
	
	public static float MONSTER_BASE_WAIT = 1.7f;
	public static float MONSTER_WAIT_DEDUCTION = 0.02f;
	
		//JUMP
	public static float BASE_JUMP_WAIT = 1f;
	public static float JUMP_DEDUCTION = 0.04f;
	
	public static float END_PATH_JUMP_SPEED = 1.0f; //affect how fast digger jumps out of tiles
	/// <summary>
	/// JUMP_SLOWEST_SPEED and JUMP_FASTEST_SPEED bound the jump speed; keep slowest below fastest.
	/// </summary>
	public static float JUMP_FASTEST_SPEED = 7f;
	public static float JUMP_SLOWEST_SPEED = 4f;
	//jump acceleration magnitude per frame per FPS
	public static float JUMP_ACCELERATION = 0.15f;
	
		//FALL
	//fall acceleration magnitude per frame per FPS
	public static float START_FALL_SPEED = 3f;
	/// <summary>
	/// Fall speed starts at START_FALL_SPEED and grows by FALL_ACCELERATION up to this cap.
	/// </summary>
	public static float MAX_FALL_SPEED = 10f;
	public static float FALL_ACCELERATION = 0.45f;
	public static int FALL_SPLAT_DISTANCE = 2;
		//RECOIL
	public static float RECOIL_SPEED = 0.1f;
	
	//		LIGHT EFFECT
	public static string LIGHT_PREFAB = "Prefabs/LightSource";
	public static float LIGHT_ZPOS = -3f;
	public static bool ENABLE_LIGHT_EFFECT = true;
	public static bool DEBUG_LIGHT_SOURCE = false; //test mode for the rings
	
	public static Color AMBIENT_COLOR_DEFAULT = new Color(0.16f, 0.16f, 0.16f);
	public static Color AMBIENT_COLOR_META = new Color(0.88f, 0.88f, 0.88f);

	//smallest lamp size
	public static float MIN_LIGHT_ANGLE = 20f;
	/// <summary>
	/// Lamp angles are expected between MIN_LIGHT_ANGLE and this; SINGLE_UNIT_ANGLE is one step of
	/// that range.
	/// </summary>
	public static float MAX_LIGHT_ANGLE = 120f;
	//flashlight effect from change in angle duration
	public static float LIGHT_POWER_DURATION = 4f;
	public static float SINGLE_UNIT_ANGLE = 20f;
	
	public static float pulseRange = 0.000025f;
    public static float pulseIntensity = 0.015f;
    public static float pulseAngle = 0.025f;
    //amount of light and location to deduct
	public static float LOW_LIGHT_EMPTY_DEDUCT = 0.3f;
	/// <summary>
	/// Each light tier pairs an empty and a filled deduction; the filled value is larger in every
	/// tier shown, so filled tiles darken more.
	/// </summary>
	public static float LOW_LIGHT_FILLED_DEDUCT = 0.5f;
	
	public static float LOWMID_LIGHT_EMPTY_DEDUCT = 0.2f;
	public static float LOWMID_LIGHT_FILLED_DEDUCT = 0.4f;
	
	public static float MID_LIGHT_EMPTY_DEDUCT = 0.125f;
	public static float MID_LIGHT_FILLED_DEDUCT = 0.3f;
	
	public static float MIDHIGH_LIGHT_EMPTY_DEDUCT = 0.12f;
	public static float MIDHIGH_LIGHT_FILLED_DEDUCT = 0.225f;
	
	public static float HIGH_LIGHT_EMPTY_DEDUCT = 0.1f;
	public static float HIGH_LIGHT_FILLED_DEDUCT = 0.18f;
	
	public static float SPECIAL_LIGHT_EMPTY_DEDUCT = 0.15f;
	public static float SPECIAL_LIGHT_FILLED_DEDUCT = 0.8f;
	
	//angles based on deduction list
	public static float LOW_LIGHT_ANGLE = 25f;
	/// <summary>
	/// Tier angles rise from LOW to HIGH and stay inside MIN_LIGHT_ANGLE and MAX_LIGHT_ANGLE.
	/// </summary>
	public static float LOWMID_LIGHT_ANGLE = 30f;
	public static float MID_LIGHT_ANGLE = 38f;
	public static float MIDHIGH_LIGHT_ANGLE = 50f;
	public static float HIGH_LIGHT_ANGLE = 65f;
	public static float SPECIAL_LIGHT_ANGLE = 65f;

	public static float LOW_LIGHT_RANGE = 8f;
	public static float LOWMID_LIGHT_RANGE = 8f;
	public static float MID_LIGHT_RANGE = 8f;
	public static float MIDHIGH_LIGHT_RANGE = 8f;
	public static float HIGH_LIGHT_RANGE = 8f;
	/// <summary>
	/// The special tier differs from the others with a range and intensity of 1.
	/// </summary>
	public static float SPECIAL_LIGHT_RANGE = 1f;
	
	public static float LOW_LIGHT_INTENSITY = 2.25f;
	public static float LOWMID_LIGHT_INTENSITY = 3.25f;
	public static float MID_LIGHT_INTENSITY = 4.75f;
	public static float MIDHIGH_LIGHT_INTENSITY = 5.25f;
	public static float HIGH_LIGHT_INTENSITY = 6.75f;
	public static float SPECIAL_LIGHT_INTENSITY = 1f;
	
	public static float MIN_EMPTY_LIGHT_PERCENTAGE = 0.05f;
	//light added to hit area when working, dictates where meter stops in light bar
	public static float ADD_LIGHT_PERCENTAGE = 0.025f;
		//EMPTY IS FOR TILES ASSIGNED 0 and SURROUNDING 0s
	public static int EMPTY_TILE_BUBBLE = 2;

	//		USER CAPBILITIES
	//distance lit around digger
	public static int LIT_DISTANCE = 10;
	//frames before light needs to reload on screen
	public static float LIGHT_MIN_FPS = 20f;

	//---------------------
	//CAMERA
	//---------------------

	//		CAMERA ZOOM
	public static float MIN_CAM_SIZE = 0.93f;
	/// <summary>
	/// Camera size is kept between MIN_CAM_SIZE and this; MIN_PINCH_SIZE and MAX_PINCH_SIZE bound
	/// the pinch gesture separately.
	/// </summary>
	public static float MAX_CAM_SIZE = 3.52f;
	
	public static float MIN_PINCH_SIZE = 1.7f;
	public static float MAX_PINCH_SIZE = 5f;

	public static float MIN_PINCH_SPEED = 2f; //speed to distance
	public static float PINCH_DIST_VARIANCE = 1f;
	public static float ZOOM_SPEED = 0.275f;
	public static float CAMERA_RADIUS_MULTIPLIER = 1f;
	//	CAMERA OFFSETS

	//rest position for cameras is never directly at where digger is
	//default
	public static float CAM_X_OFFSET = 0f;
	/// <summary>
	/// Negative so the resting camera sits below the digger rather than on it.
	/// </summary>
	public static float CAM_Y_OFFSET = -0.6f;
	public static float CAM_Z_OFFSET = -1f;
		
		//meta
	public static float CAM_Y_OFFSET_META = 1f;
	
	//		CAMERA RETURN
	public static float CAM_RET_WAIT_TAP = 3f;
	public static float CAM_RET_WAIT_SWIPE = 2f;
	public static float CAM_BOUNCE_TIME = 2.5f;
	//ORTHO
	public static float MIN_CAM_ZOOM = 2f;
	public static float CAM_RETURN_TIME = 0.225f;
	public static float CAM_RETURN_DURATION = 0.55f;

	//COORDINATION
	public static float ZOOM_SPEED_MULTIPLIER = 0.5f;
	public static float EXPLODE_ZOOM_DURATION = 0.2f;

	//---------------------
	//MONSTER
	//---------------------

	//		DETECTION CAPABILITIES
	public static float DEFAULT_DETECT_FREQUENCY = 3f;
	/// <summary>
	/// Alert detection runs more often (2 vs 3) but over a shorter range (2.5 vs 3.5) than default.
	/// </summary>
	public static float ALERT_DETECT_FREQUENCY = 2f;
	public static float DEFAULT_DETECT_RANGE = 3.5f;
	public static float ALERT_DETECT_RANGE = 2.5f;
	public static float THRESHOLD_MODIFIER = 0.5f;
	public static float SEEK_DURATION = 5f;
	
	public static float MIN_DETECT_MULTIPLIER = 1.5f;
	public static float MAX_DETECT_MULTIPLIER = 3f;
	public static float MIN_SNEAK_MULTIPLIER = 0.5f;
	public static float MAX_SNEAK_MULTIPLIER = 1f;
	public static int MAX_PATROL_LENGTH = 7;
	public static int MAX_PATROL_RETRY = 3;

	public static float MONSTER_Z_POS = -1f;

	public static int LOW_DETECT_RANGE = 2;
	public static int HIGH_DETECT_RANGE = 3;

	public static float MONSTER_TILE_OCCUPANCY = 0.25f;

	public static int SOLID_TILE_COST = 3;

	public static int TILE_NUM_THRESHOLD = 10;
	
	public static float SHUFFLE_TIME = 5f;
	
	
	//---------
	//TRAPS
	//---------
	//		DEBUFFS
	public static int MIN_SPIKE_LIFE = 1;
	/// <summary>
	/// Spike life and damage are ranges; each MIN must stay at or below its MAX.
	/// </summary>
	public static int MAX_SPIKE_LIFE = 3;
	public static int MIN_SPIKE_DAMAGE = 5;
	public static int MAX_SPIKE_DAMAGE = 20;

	public static int BOMB_RANGE_MODIFIER = 0;
	public static int BOMB_DAMAGE_MODIFIER = 0;
	public static int TRAP_NUM = 4;

	public static int CAPACITY_BOMB = 4;
	public static int CAPACITY_SPIKE = 4;
	public static int CAPACITY_TIMEBOMB = 4;
	public static int CAPACITY_DECOY = 4;
	public static int CAPACITY_CAVE_IN = 4;
	
	public static int MAX_ITEM_BONUS = 3;
	public static int MAX_ITEM_RECIPE = 4;

	public static int ITEM_RECIPE_INDEX = 5;
	/// <summary>
	/// Indexes where recipe and bonus items start in the item list; changing them shifts which
	/// slots are read.
	/// </summary>
	public static int ITEM_BONUS_INDEX = 13;
	public static float ITEM_UPGRADE_TIME = 2f;
	//amount of time item icon shows up
	public static float NOTIF_WAIT_TIME = 2f;
	public static float HINT_MOVE_RANGE = 0.425f;

	//MARKERS
	//REFER TO SPRITE COLLECTION
	public static string ATTACK_SPRITE_MARK = "DiggerSword";
	/// <summary>
	/// Names must match sprite names in the sprite collection; NORMAL and PATHEND share one sprite.
	/// </summary>
	public static string NORMAL_SPRITE_MARK = "tracingdots";
	public static string PATHEND_SPRITE_MARK = "tracingdots";
	public static string ARROW_SPRITE_MARK = "patharrow";
	public static string CURVE_SPRITE_MARK = "patharrowcurve";
	public static float Z_OFFSET_MARKER = -1.5f;
	public static float ITEM_DISPLAY_TIME = 1.25f;
	
	//sparkle hints constants
	public static string HINT_SPARKLE_PREFAB = "SparkleHint";
	public static float Z_OFFSET_HINT = -1.3f;
	public static float SPARKLE_LIFESPAN_COEF = 1.2f;
	
	//---------
	//HUD
	//---------
	
	//sound volume
	public static float VOLUME_LOW = 0.3f;
	public static float VOLUME_MED = 0.7f;
	public static float VOLUME_HIGH = 1f;
	//----------
	//Jiggle
	//-------
	
	public static float TILE_SHAKE_STRENGTH = 3.25f;
	public static float BOMB_SHAKE_STRENGTH = 5f;
	public static float DIGGER_SHAKE_STRENGTH = 1.25f;
	public static float BOULDER_SHAKE_STRENGTH = 2.5f;
	/// <summary>
	/// Caps the combined shake; BOMB_SHAKE_STRENGTH already equals this cap.
	/// </summary>
	public static float MAX_SHAKE_STRENGTH = 5f;
	
	public static float SHAKE_BASE_DURATION = 1.5f;
	
	//base shake percentage away from default position
	public static float MIN_SHAKE = -0.275f;
	/// <summary>
	/// Offsets are a fraction of the default position, so the spread is symmetric around it.
	/// </summary>
	public static float MAX_SHAKE = 0.275f;
	
	public static float SHAKE_EMPTY_DEDUCT = 1f;
	public static float SHAKE_FILLED_DEDUCT = 2f;
}
