/*
 * Static helpers that build fixed design-event names, some with a scene, killer, strata or slot
 * name appended, and pass them to GA.API.Design.NewEvent.
 */
using UnityEngine;
using GA.API;

/// <summary>
/// Convenience class for logging to analytics
/// </summary>
public class GAHelper
{
    /// <summary>
    /// Every other helper in this class routes through this overload or the float one.
    /// </summary>
    public static void PushDesignEvent(string eventName)
    {   
		GA.API.Design.NewEvent(eventName);
	}

    /// <summary>
    /// Int arguments such as coin or upgrade counts widen implicitly to float here.
    /// </summary>
    public static void PushDesignEvent(string eventName, float param)
    {
		GA.API.Design.NewEvent(eventName, param);
	}

    public static void PushStartStrataEvent(string sceneName)
    {
        // A scene named "Level2" gives the event "StartStrata: Level2".
        PushDesignEvent("StartStrata: "+sceneName);
    }

    public static void PushKilledEvent(string killer)
    {
        PushDesignEvent("KilledBy: " + killer);
    }

    public static void PushDiedEvent()
    {
        PushDesignEvent("Died");
    }

    public static void PushChangeEquipment()
    {
        PushDesignEvent("ChangeEquipment");
    }

    public static void PushReturnMetaLevelEvent()
    {
        PushDesignEvent("ReturnToMetaLevel");
    }

    public static void PushUseUpgradeEvent()
    {
        PushDesignEvent("UseUpgrade");
    }

    /// <summary>
    /// Coins go as the value, so all amounts share one "EarnedCoins" event name.
    /// </summary>
    public static void PushEarnCoinsEvent(int coins)
    {
        PushDesignEvent("EarnedCoins", coins);
    }

    public static void PushUseTrapEvent(EquipmentSlot slot)
    {
        PushDesignEvent("UseTrap: " + slot.ToString());
    }

    public static void PushUpgradeEvent(EquipmentSlot slot)
    {
        PushDesignEvent("Upgrade: " + slot.ToString());
    }

    public static void PushUpgradeCountEvent(int count)
    {
        PushDesignEvent("Upgrade Count", count);
    }

    public static void PushQuitEvent(string strataName)
    {
        PushDesignEvent("Quit: " + strataName);
    }

    public static void PushAmuletEvent()
    {
        PushDesignEvent("Amulet");
    }
}
