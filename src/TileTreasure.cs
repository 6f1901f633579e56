/*
 * Unity component that stores a treasure command name and its string parameters on a tile,
 * serialized in the editor.
 */
using UnityEngine;
using System.Collections;

public class TileTreasure:MonoBehaviour {
    [SerializeField]
    private string commandName;
    [SerializeField]
    private string[] paramList;
    [SerializeField]
		public bool finite = true;

    public string CommandName {
        get {
            return commandName;
        }
        set {
            commandName = value;
        }
    }

    public string[] ParamList {
        get {
            return paramList;
        }
    }

    /// <summary>
    /// Element 0 of command is dropped and the rest become paramList; an empty list leaves
    /// paramList unchanged.
    /// </summary>
    public void SetParams(ArrayList command){
		if(command.Count == 0) {
			return;
		}
		paramList = new string[command.Count-1];
		for(int i = 1; i < command.Count; i++){
			paramList[i-1] = (string)command[i];
		}
	}
}
