/// <summary>
/// Holds achievement identifiers as public static strings in two parallel sets of 25, Android
/// Google Play IDs under the A_AND_ prefix and iOS IDs under A_IOS_, matched by the same suffix,
/// followed by integer counts under Social Settings. None of the fields is const or readonly, so
/// any code can reassign them at run time. SocialHelper's ReportAchievement and
/// IncrementAchievement take an achievement ID as a plain string, so a wrong or mismatched value is
/// not caught at compile time.
/// </summary>
public class SocialConstants
{
	// Social Id's
	// Android
	public static string A_AND_JOURNEY_BEGINS = "CgkIvNO8wakUEAIQAA";
	/// <summary>
	/// Android IDs are opaque platform tokens; they must be copied exactly, since this class does
	/// no checking.
	/// </summary>
	public static string A_AND_NEW_HOME = "CgkIvNO8wakUEAIQGA";
	public static string A_AND_AMULET = "CgkIvNO8wakUEAIQAQ";
	public static string A_AND_POWERINGUP = "CgkIvNO8wakUEAIQAg";
	public static string A_AND_FOSSILIZED = "CgkIvNO8wakUEAIQAw";
	public static string A_AND_EGYPTIAN = "CgkIvNO8wakUEAIQBA";
	public static string A_AND_FILTHY_RICH = "CgkIvNO8wakUEAIQBQ";
	public static string A_AND_HIDDEN_DANGERS = "CgkIvNO8wakUEAIQBg";
	public static string A_AND_FULLY_EQUIPPED = "CgkIvNO8wakUEAIQBw";
	public static string A_AND_GETTING_DEEP = "CgkIvNO8wakUEAIQCA";
	public static string A_AND_NEW_WORLD = "CgkIvNO8wakUEAIQCQ";
	public static string A_AND_DEEP = "CgkIvNO8wakUEAIQCg";
	public static string A_AND_BEAT_GAME = "CgkIvNO8wakUEAIQCw";
	public static string A_AND_MINER_MILESTONE = "CgkIvNO8wakUEAIQDA";
	public static string A_AND_COLD_BLOOD = "CgkIvNO8wakUEAIQDQ";
	public static string A_AND_STONE_FLESH = "CgkIvNO8wakUEAIQDg";
	public static string A_AND_TERROR = "CgkIvNO8wakUEAIQDw";
	public static string A_AND_MOLEGRA = "CgkIvNO8wakUEAIQEA";
	public static string A_AND_BATTERIES = "CgkIvNO8wakUEAIQEQ";
	public static string A_AND_TAKING_EASY = "CgkIvNO8wakUEAIQEg";
	public static string A_AND_EMPTY_BATTERIES = "CgkIvNO8wakUEAIQEw";
	public static string A_AND_CRUSHED = "CgkIvNO8wakUEAIQFA";
	public static string A_AND_BLOWN_AWAY = "CgkIvNO8wakUEAIQFQ";
	public static string A_AND_GRISLY_END = "CgkIvNO8wakUEAIQFg";
	public static string A_AND_GREAT_LISTENER = "CgkIvNO8wakUEAIQFw";
	// Ios
	public static string A_IOS_JOURNEY_BEGINS = "CCJourneyBegins";
	/// <summary>
	/// Each iOS name pairs with the Android field of the same suffix, so adding an achievement
	/// means adding one field to each set.
	/// </summary>
	public static string A_IOS_NEW_HOME = "CCNewHome";
	public static string A_IOS_AMULET = "CCAmulet";
	public static string A_IOS_POWERINGUP = "CCPoweringUp";
	public static string A_IOS_FOSSILIZED = "CCFossilized";
	public static string A_IOS_EGYPTIAN = "CCEgyptian";
	public static string A_IOS_FILTHY_RICH = "CCFilthyRich";
	public static string A_IOS_HIDDEN_DANGERS = "CCHiddenDangers";
	public static string A_IOS_FULLY_EQUIPPED = "CCFullyEquipped";
	public static string A_IOS_GETTING_DEEP = "CCGettingDeep";
	public static string A_IOS_NEW_WORLD = "CCNewWorld";
	public static string A_IOS_DEEP = "CCDeep";
	public static string A_IOS_BEAT_GAME = "CCBeatGame";
	public static string A_IOS_MINER_MILESTONE = "CCMinerMilestone";
	public static string A_IOS_COLD_BLOOD = "CCColdBlood";
	public static string A_IOS_STONE_FLESH = "CCStoneFlesh";
	public static string A_IOS_TERROR = "CCTerror";
	public static string A_IOS_MOLEGRA = "CCMolegra";
	public static string A_IOS_BATTERIES = "CCBatteries";
	public static string A_IOS_TAKING_EASY = "CCTakingEasy";
	public static string A_IOS_EMPTY_BATTERIES = "CCEmptyBatteries";
	public static string A_IOS_CRUSHED = "CCCrushed";
	public static string A_IOS_BLOWN_AWAY = "CCBlownAway";
	public static string A_IOS_GRISLY_END = "CCGrislyEnd";
	public static string A_IOS_GREAT_LISTENER = "CCGreatListener";

	// Social Settings
	public static int A_COUNT_FOSSILIZED = 5;
	/// <summary>
	/// These seven counts share suffixes with achievements above; this class only stores them and
	/// does not apply them.
	/// </summary>
	public static int A_COUNT_EGYPTIAN = 10;
	public static int A_COUNT_FILTHY_RICH = 100;
	public static int A_COUNT_MINER_MILESTONE = 1000;
	public static int A_COUNT_STONE_FLESH = 10;
	public static int A_COUNT_TERROR = 50;
	public static int A_COUNT_GREAT_LISTENER = 100;
}
