/*
 * Turns game events into achievement calls on SocialHelper. One-off events are reported, and
 * counted ones are incremented by an amount. Every method is static and holds no state. The
 * scene-based methods read the scene that is loaded at the moment of the call. GameManager
 * initializes SocialHelper in Awake and calls PostStageProgress from OnLevelWasLoaded, once the
 * new scene is in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager 
{
	public AchievementManager()
	{
	}

	/// <summary>
	/// The achievement depends only on the scene loaded when this is called; any other scene
	/// reports nothing.
	/// </summary>
	public static void PostPortalProgress()
	{
		if(Application.loadedLevelName == "TitleScreen")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_JOURNEY_BEGINS);
		}
		else if(Application.loadedLevelName == "ModLevel5")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_GETTING_DEEP);
		}
		else if(Application.loadedLevelName == "AtlanLevel10")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_BEAT_GAME);
		}
	}

	public static void PostStageProgress()
	{
		if(Application.loadedLevelName == "MetaLevel1")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_NEW_HOME);
		}
		else if(Application.loadedLevelName == "EgyptLevel1")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_NEW_WORLD);
		}
		else if(Application.loadedLevelName == "AtlanLevel1")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_DEEP);
		}
	}

	/// <summary>
	/// An Amulet only reports its own achievement. Any other item adds num to the riches counter. A
	/// Fossil or Osirium also adds num to its own counter, so picking up 3 Fossils adds 3 to both.
	/// </summary>
	public static void PostItemProgress(string item, int num)
	{
		if(item == "Amulet")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_AMULET);
		}
		else
		{
			if(item == "Fossil")
			{
				SocialHelper.IncrementAchievement(SocialConstants.A_AND_FOSSILIZED, num);
			}
			else if(item == "Osirium")
			{
				SocialHelper.IncrementAchievement(SocialConstants.A_AND_EGYPTIAN, num);
			}
			SocialHelper.IncrementAchievement(SocialConstants.A_AND_FILTHY_RICH, num);
		}
	}

	public static void PostEquipProgress(EquipmentSlot slot)
	{
		if(slot == EquipmentSlot.DIGGING_TOOL)
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_POWERINGUP);
		}
	}

	public static void PostEquipProgress(EquipmentHandler handler)
	{
		// Equipment levels are read from a slot-to-level map; a slot with no level yet (-1) stops
		// the check before the fully-equipped report.
		foreach(KeyValuePair<EquipmentSlot, int> kvp in handler.levels)
		{
			if(kvp.Value < 0)
				return;
		}
		SocialHelper.ReportAchievement(SocialConstants.A_AND_FULLY_EQUIPPED);
	}

	public static void PostTrapProgress()
	{
		SocialHelper.ReportAchievement(SocialConstants.A_AND_HIDDEN_DANGERS);
	}

	public static void PostDigProgress()
	{
		SocialHelper.IncrementAchievement(SocialConstants.A_AND_MINER_MILESTONE, 1);
	}

	/// <summary>
	/// Every kill reports the first-kill achievement and adds one to two kill counters; a MOLEGRA
	/// kill also reports its own achievement.
	/// </summary>
	public static void PostKillProgress(MonsterType type)
	{
		SocialHelper.ReportAchievement(SocialConstants.A_AND_COLD_BLOOD);
		SocialHelper.IncrementAchievement(SocialConstants.A_AND_STONE_FLESH, 1);
		SocialHelper.IncrementAchievement(SocialConstants.A_AND_TERROR, 1);
		if(type == MonsterType.MOLEGRA)
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_MOLEGRA);
		}
	}

	/// <summary>
	/// Bands are checked in order: exactly 0, below 0.1, above 0.9. A value of 0.05 reports only
	/// the low one, and 0.5 reports nothing. The title screen never reports.
	/// </summary>
	public static void PostBatteryProgress(float battery)
	{
		if(Application.loadedLevelName == "TitleScreen")
			return;

		if(battery == 0)
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_EMPTY_BATTERIES);
		}
		else if(battery < 0.1f)
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_BATTERIES);
		}
		else if(battery > 0.9f)
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_TAKING_EASY);
		}
	}

	/// <summary>
	/// Only these three killer strings report; any other string, or null, reports nothing.
	/// </summary>
	public static void PostKillerProgress(string killer)
	{
		if(killer == "Rock")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_CRUSHED);
		}
		else if(killer == "Explosion")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_BLOWN_AWAY);
		}
		else if(killer == "Monster")
		{
			SocialHelper.ReportAchievement(SocialConstants.A_AND_GRISLY_END);
		}
	}

	public static void PostTalkProgress()
	{
		SocialHelper.IncrementAchievement(SocialConstants.A_AND_GREAT_LISTENER, 1);
	}
}
