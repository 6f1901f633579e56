using System.Collections.Generic;

/// <summary>
/// One row of the item table. recipe holds ingredient counts (Coins is the price) and bonus the
/// key and value pairs the item grants.
/// </summary>
public struct ItemData {
	public string name;
	public string description;
	public string collection;
	public string structName;
	public EquipmentSlot slot;
	public Dictionary<string, int> recipe;
	public Dictionary<string, string> bonus;
}
