/*
 * Treasure command that unlocks the stage named by its first parameter, with a localized
 * notification naming it.
 */
using UnityEngine;

public class UnlockStrataCommand:TreasureCommand {
	private string message;
	private string strataName;
	public UnlockStrataCommand(string[] parameters):base(parameters) {
		if(parameters.Length > 0) {
			strataName = parameters[0];
			 message = Singleton<GameManager>.Instance.StrFactory.GetString("MSG_UNLOCK_STRATA") + " - " + strataName;
		} else {
			Debug.Log("Insufficient number of parameters!");
		}
	}
	public override void Update() {
		
	}
	public override string GetMessage() {
		return message;
	}
	/// <summary>
	/// Uses strataName as given; the constructor leaves it unset when no parameter is supplied.
	/// </summary>
	public override void Execute() {
		Singleton<GameManager>.Instance.Stages.UnlockStage(strataName);
		executed = true;
	}
}
