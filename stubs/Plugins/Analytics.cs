// Stand-in for the GameAnalytics plugin (GA.API): records each design event it is sent with one
// line on the console.
using UnityEngine;

namespace GA.API
{
	public static class Design
	{
		public static void NewEvent(string eventName) { Debug.Log("GA event: " + eventName); }
		public static void NewEvent(string eventName, float value) { Debug.Log("GA event: " + eventName + " " + value); }
	}
}
