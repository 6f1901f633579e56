// Stand-in for the Android native plugin (UnionAssets.FLE events, SA_Singleton, Google Play games
// and local notifications): a sign-in service that is not rebuilt. It records what it is sent with
// one line on the console, answers sign-in as connected and dispatches the results at once.
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction();
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent
	{
		public object data;
	}

	public class EventDispatcher
	{
		private readonly Dictionary<string, List<System.Delegate>> listeners = new Dictionary<string, List<System.Delegate>>();

		private List<System.Delegate> For(string eventName)
		{
			List<System.Delegate> list;
			if(!listeners.TryGetValue(eventName, out list))
				listeners[eventName] = list = new List<System.Delegate>();
			return list;
		}

		public void addEventListener(string eventName, EventHandlerFunction handler) { For(eventName).Add(handler); }
		public void addEventListener(string eventName, DataEventHandlerFunction handler) { For(eventName).Add(handler); }
		public void removeEventListener(string eventName, EventHandlerFunction handler) { For(eventName).Remove(handler); }
		public void removeEventListener(string eventName, DataEventHandlerFunction handler) { For(eventName).Remove(handler); }

		protected void dispatch(string eventName, object data)
		{
			foreach(System.Delegate d in For(eventName).ToArray())
			{
				if(d is EventHandlerFunction plain)
					plain();
				else
					((DataEventHandlerFunction)d)(new CEvent { data = data });
			}
		}
	}
}

public class SA_Singleton<T> : UnionAssets.FLE.EventDispatcher where T : SA_Singleton<T>, new()
{
	public static T instance
	{
		get
		{
			// Kept outside the generic type, so a fresh engine starts with fresh plugin objects.
			if(Instances.all == null)
				Instances.all = new Dictionary<System.Type, object>();
			if(!Instances.all.ContainsKey(typeof(T)))
				Instances.all[typeof(T)] = new T();
			return (T)Instances.all[typeof(T)];
		}
	}

	public static bool IsDestroyed { get { return false; } }
}

internal static class Instances
{
	internal static Dictionary<System.Type, object> all;
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }
public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }
public enum GPAchievementType { TYPE_STANDARD, TYPE_INCREMENTAL }

public class GPAchievement
{
	public string id;
	public string name;
	public string description;
	public GPAchievementType type;
	public GPAchievementState state = GPAchievementState.STATE_HIDDEN;
	public int currentSteps;
	public int totalSteps;
}

public class GooglePlayResult
{
	public bool isSuccess { get; internal set; }
	public string message { get; internal set; }
}

public class GP_GamesResult : GooglePlayResult
{
	public string achievementId;
}

public class GooglePlayConnectionResult
{
	public int code;
}

public class AchievementTemplate {}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state { get; private set; }

	public void connect()
	{
		Debug.Log("Google Play: connect");
		state = GPConnectionState.STATE_CONNECTED;
		dispatch("connection_result_received", new GooglePlayConnectionResult());
		dispatch("player_connected", null);
	}

	public void disconnect()
	{
		Debug.Log("Google Play: disconnect");
		state = GPConnectionState.STATE_DISCONNECTED;
		dispatch("player_disconnected", null);
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	/// <summary>
	/// An unknown id gets a new entry named after itself with zero totalSteps, whereas the plugin's
	/// achievements are the ones loaded from Google Play.
	/// </summary>
	public GPAchievement GetAchievement(string id)
	{
		GPAchievement a;
		if(!achievements.TryGetValue(id, out a))
			achievements[id] = a = new GPAchievement { id = id, name = id };
		return a;
	}

	private void Updated(string id)
	{
		dispatch("achievement_updated", new GP_GamesResult { isSuccess = true, message = "OK", achievementId = id });
	}

	public void UnlockAchievementById(string id)
	{
		Debug.Log("Google Play: unlock " + id);
		GetAchievement(id).state = GPAchievementState.STATE_UNLOCKED;
		Updated(id);
	}

	/// <summary>
	/// Steps add up without limit and never unlock anything here, while Google Play unlocks an
	/// incremental achievement once its steps reach the total.
	/// </summary>
	public void IncrementAchievementById(string id, int steps)
	{
		Debug.Log("Google Play: increment " + id + " by " + steps);
		GetAchievement(id).currentSteps += steps;
		Updated(id);
	}

	public void SubmitScoreById(string leaderboardId, int score)
	{
		Debug.Log("Google Play: score " + score + " to " + leaderboardId);
		dispatch("score_submited", new GooglePlayResult { isSuccess = true, message = "OK" });
	}

	public void LoadAchievements()
	{
		Debug.Log("Google Play: load achievements");
		dispatch("achievements_loaded", new GooglePlayResult { isSuccess = true, message = "OK" });
	}

	public void LoadLeaderBoards()
	{
		Debug.Log("Google Play: load leaderboards");
		dispatch("leaderboards_loaded", new GooglePlayResult { isSuccess = true, message = "OK" });
	}

	/// <summary>
	/// Both only log, so no Google Play screen opens as it does with the plugin.
	/// </summary>
	public void ShowAchievementsUI() { Debug.Log("Google Play: show achievements"); }
	public void ShowLeaderBoardsUI() { Debug.Log("Google Play: show leaderboards"); }
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	private int lastId;

	/// <summary>
	/// Nothing is scheduled; the returned id is a per-instance counter, 1 on the first call, then
	/// 2, and so on.
	/// </summary>
	public int ScheduleLocalNotification(string title, string message, int duration)
	{
		Debug.Log("Notification in " + duration + " s: " + title + ": " + message);
		return ++lastId;
	}

	public void CancelAllLocalNotifications() { Debug.Log("Notifications cancelled"); }
}
