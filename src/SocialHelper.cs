/*
 * Static wrapper over a Google Play services plugin for sign-in, achievements and leaderboards,
 * plus helpers that open a tweet page or a mail app through URLs. Init registers event listeners
 * and connects; the connect handler sets the shared connected flag and loads achievements into
 * andAchievements, which the update handler then keeps current one entry at a time. Reporting and
 * incrementing achievements return early while connected is false, and so does posting a score
 * unless forced.
 */
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

public class SocialHelper
{
#region Constants
	// Social sharing
	const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
	const string TWEET_LANGUAGE = "en";
	
#endregion

	/// <summary>
	/// Written only by the connect and disconnect handlers and Disconnect; read by the reporting
	/// calls.
	/// </summary>
	public static bool connected = false;
	/// <summary>
	/// Keyed by achievement id; starts empty and is replaced whole when a load succeeds.
	/// </summary>
	public static Dictionary<string, GPAchievement> andAchievements = new Dictionary<string, GPAchievement>();
	public static Dictionary<string, AchievementTemplate> iosAchievements;
	
	// Social Sharing
	public static void ShareToTwitter(string textToDisplay)
	{
		// Both query values are URL-escaped so spaces and symbols in the text cannot break the
		// query string.
		Application.OpenURL(TWITTER_ADDRESS + "?text=" + WWW.EscapeURL(textToDisplay) + "&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));
	}

	public static void InvokeEmailApp(string message, string recipient)
	{
		string emailSubject = WWW.EscapeURL("Caves 'n Chasms").Replace("+", "%20");
		
		string emailBody = WWW.EscapeURL(message).Replace("+", "%20");
		
		Application.OpenURL("mailto:" + recipient + "?" +"subject=" + emailSubject + "&body=" + emailBody);
	}

	/// <summary>
	/// Listeners must be added before connect() is called, so that a fast connection event is not
	/// missed. If the player is already connected, no connect is attempted and the connection is
	/// taken up at once.
	/// </summary>
	public static void Init()
	{
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", OnPlayerConnected);
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_disconnected", OnPlayerDisconnected);

		SA_Singleton<GooglePlayConnection>.instance.addEventListener("connection_result_received", OnConnectionResult);
		SA_Singleton<GooglePlayManager>.instance.addEventListener("achievement_updated", OnAchivmentUpdated);
		SA_Singleton<GooglePlayManager>.instance.addEventListener("score_submited", OnScoreSubmited);
		
		if(GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) {
			SA_Singleton<GooglePlayConnection>.instance.connect();
		} else {
			OnPlayerConnected();
		}
	}

// submit a leaderboard
#region Leaderboards
	public static void PostLeaderboard(long value, string leaderboard, bool forceLogin = false)
	{
		// forceLogin lets a score through while connected is false; the long is narrowed to int,
		// so values beyond int range do not arrive intact.
		if(!connected && !forceLogin) return;
		SA_Singleton<GooglePlayManager>.instance.SubmitScoreById( leaderboard, (int) value );
	}

	public static void ShowLeaderboard()
	{
		SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI();
	}
#endregion
#region Achievements
	public static void ShowAchievements()
	{
		SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
	}

	public static void ReportAchievement (string id)
	{
		if(!connected) return;
		SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(id);
	}

	public static void IncrementAchievement(string id, float steps)
	{
		if(!connected) return;
		// Steps are truncated toward zero, so 2.7 becomes 2 and anything below 1 becomes 0.
		SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(id, (int) steps);
	}

	public static void LoadAchievements()
	{
		// The handler removes this listener when the result arrives, so each call handles one load
		// event.
		SA_Singleton<GooglePlayManager>.instance.addEventListener("achievements_loaded", OnAchivmentsLoaded);
		SA_Singleton<GooglePlayManager>.instance.LoadAchievements();
	}

	private void LoadLeaderBoards() {
		if(!connected) return;
		// Guarded by connected like the reporting calls, with the same self-removing listener.
		SA_Singleton<GooglePlayManager>.instance.addEventListener("leaderboards_loaded", OnLeaderBoardsLoaded);
		SA_Singleton<GooglePlayManager>.instance.LoadLeaderBoards();
	}

	/// <summary>
	/// The cached dictionary is replaced only on success. If loading fails, the previous cache, or
	/// the empty one, stays in place.
	/// </summary>
	private static void OnAchivmentsLoaded(CEvent e) {
		// Entries go into a fresh dictionary first, so andAchievements changes in a single
		// assignment after the loop.
		Dictionary<string, GPAchievement> ach = new Dictionary<string, GPAchievement>();
		Dictionary<string, bool> fAch = new Dictionary<string, bool>();
		SA_Singleton<GooglePlayManager>.instance.removeEventListener("achievements_loaded", OnAchivmentsLoaded);
		GooglePlayResult result = e.data as GooglePlayResult;
		if(result.isSuccess) {
			foreach(string key in SA_Singleton<GooglePlayManager>.instance.achievements.Keys) {
				GPAchievement a = SA_Singleton<GooglePlayManager>.instance.GetAchievement(key);
				Debug.Log(a.id);
				Debug.Log(a.name);
				Debug.Log(a.description);
				Debug.Log(a.type);
				Debug.Log(a.state);
				Debug.Log(a.currentSteps);
				Debug.Log(a.totalSteps);
				ach.Add(a.id, a);
				bool hidden = (a.state == GPAchievementState.STATE_UNLOCKED);
				fAch.Add(a.id, hidden);
			}
			andAchievements = ach;
			Debug.Log("Achievments Loaded Total Achivments: " + SA_Singleton<GooglePlayManager>.instance.achievements.Count);
		}
		else {
			Debug.Log("Achievments Loaded error: " + result.message );
		}
	}

	private static void OnAchivmentUpdated(CEvent e) {
		GP_GamesResult result = e.data as GP_GamesResult;
		Debug.Log("Achievment Updated Id: " + result.achievementId + "\n status: " + result.message);		
		// The indexer adds or replaces, so an update that arrives before the first load still
		// lands in the cache.
		andAchievements[result.achievementId] = SA_Singleton<GooglePlayManager>.instance.GetAchievement(result.achievementId);
	}

	private static void OnLeaderBoardsLoaded(CEvent e) {
		SA_Singleton<GooglePlayManager>.instance.removeEventListener("leaderboards_loaded", OnLeaderBoardsLoaded);
		GooglePlayResult result = e.data as GooglePlayResult;
		if(result.isSuccess) {
			Debug.Log("Leader-Boards Loaded success: " + result.message);
		}
		else {
			Debug.Log("Leader-Boards Loaded error: " + result.message );
		}
	}
#endregion

#region Event_Handling
	
	private static void OnScoreSubmited(CEvent e) {
		GooglePlayResult result = e.data as GooglePlayResult;
		Debug.Log("Score Submited " + result.message);
	}

	private static void OnPlayerDisconnected() {
		Debug.Log("Player Disconnected.");
		connected = false;
	}

	private static void OnPlayerConnected() {
		Debug.Log("Player Connected.");
		connected = true;
		// Achievements reload on every connect, including the direct call from Init when already
		// connected.
		LoadAchievements();
	}

	private static void OnConnectionResult(CEvent e) {
		GooglePlayConnectionResult result = e.data as GooglePlayConnectionResult;
		Debug.Log(result.code.ToString());
	}

	/// <summary>
	/// IsDestroyed is checked first so that removing listeners does not touch a singleton already
	/// torn down.
	/// </summary>
	private void OnDestroy() {
		if(!SA_Singleton<GooglePlayConnection>.IsDestroyed) {
			SA_Singleton<GooglePlayConnection>.instance.removeEventListener("player_connected", OnPlayerConnected);
			SA_Singleton<GooglePlayConnection>.instance.removeEventListener("player_disconnected", OnPlayerDisconnected);
		}
		if(!SA_Singleton<GooglePlayManager>.IsDestroyed) {
			SA_Singleton<GooglePlayManager>.instance.removeEventListener("achievement_updated", OnAchivmentUpdated);
			SA_Singleton<GooglePlayManager>.instance.removeEventListener("score_submited", OnScoreSubmited);
		}
	}

	/// <summary>
	/// connected is cleared at once rather than on the disconnect event.
	/// </summary>
	public static void Disconnect() {
		SA_Singleton<GooglePlayConnection>.instance.disconnect();
		connected = false;
	}
#endregion
}
