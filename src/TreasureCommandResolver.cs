/*
 * Maps a treasure command name to a new command built from the given parameters, and stamps the
 * name on that command.
 */
using UnityEngine;

public class TreasureCommandResolver {
	public static TreasureCommand GetCommand(string commandName, string[] parameters) {
		TreasureCommand treasureCommand = null;
		if (commandName == "Add Inventory") {
	    	treasureCommand = new AddInvCommand(parameters);
	    } else if (commandName == "Add Random Inventory") {
	    	treasureCommand = new AddRandomInvCommand(parameters);
		} else if (commandName == "Add Trap") {
			treasureCommand = new AddTrapCommand(parameters);
        } else if (commandName == "Modify Digger") {
            treasureCommand = new ModifyDiggerCommand(parameters);
        } else if(commandName == "Unlock Strata") {
	        treasureCommand = new UnlockStrataCommand(parameters);
        }

	    // Only the five names above produce a command.
	    treasureCommand.commandName = commandName;
        return treasureCommand;
    }
}
