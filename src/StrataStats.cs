/*
 * Holds a scene name and four integer counters for quests and treasures.
 */
using UnityEngine;

public class StrataStats {
	//	VARIABLES
	public string	sceneName;
	public int		questComplete;
	public int		questNum;
	public int		treasureFound;
	public int		treasureNum;
	
}
