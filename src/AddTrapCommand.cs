/*
 * Treasure command that equips the current digger with a number of a named trap in a given
 * equipment slot.
 */
using UnityEngine;

public class AddTrapCommand:TreasureCommand{
	private string trap;
	private EquipmentSlot slot;
	private int num;
	private string message;
	public AddTrapCommand(string[] parameters):base(parameters) {
		// Expects exactly a trap name, a slot enum name and a count; Enum.Parse throws on a name
		// not in EquipmentSlot.
		if(parameters.Length == 3) {
			trap = parameters[0];
			slot = (EquipmentSlot)System.Enum.Parse(typeof(EquipmentSlot), parameters[1]);
			num = int.Parse(parameters[2]);
			message = Singleton<GameManager>.Instance.StrFactory.GetString(trap + " - Name") + " acquired.";
		} else {
			UnityEngine.Debug.Log("Insufficient number of parameters!");
		}
	}
    public override void Update() {
        
    }
    public override string GetMessage() {
        return message;
    }
    public override void Execute() {
        Digger digger = Singleton<GameManager>.Instance.CurrentDigger;
        // A trap not yet in the digger's trap list is first registered with the current strata as
        // acquired.
        if (!digger.Traps.GetItemList().ContainsKey(trap)) {
            Singleton<GameManager>.Instance.CurrentStrata.RegisterAcquiredTrap(trap, 1);
        }
        digger.Traps.EquipTrap(slot, trap, num);
		executed = true;
	}
}
