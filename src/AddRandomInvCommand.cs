/*
 * Treasure command that gives one item, chosen at random when the command is built, from
 * item/threshold pairs followed by an upper bound for the roll.
 */
using UnityEngine;

public class AddRandomInvCommand:TreasureCommand {
	private string item;
	private int[] rarityValues;
	private int maxRarity;
	private string message;
	public AddRandomInvCommand(string[] parameters):base(parameters) {
		int len = parameters.Length;
		// Needs an odd parameter count of at least five: two or more item/threshold pairs plus the
		// bound.
		if(len >= 5 && len % 2 == 1) {
			int counter = (len - 1)/2;
			string[] items = new string[counter];
			rarityValues = new int[counter];
			for(int i = 0; i < len - 1; i += 2) {
				int index = i / 2;
				items[index] = parameters[i];
				rarityValues[index] = int.Parse(parameters[i + 1]);
			}
			maxRarity = int.Parse(parameters[len - 1]);
			ResolveItem(items);
			message = "+1 " + Singleton<GameManager>.Instance.StrFactory.GetString(item + " - Name");
		} else {
			UnityEngine.Debug.Log("Insufficient number of parameters!");
		}
	}
	public override void Update() {
    }
	/// <summary>
	/// Rolls 0 to maxRarity-1 and takes the last item whose threshold is at most the roll, stopping
	/// at the first higher threshold, so thresholds must ascend. Example: with A at 0, B at 70 and
	/// bound 100, a roll of 30 gives A and 85 gives B. A roll below the first threshold gives no
	/// item.
	/// </summary>
	private void ResolveItem(string[] items) {
		int rarity = Random.Range(0, maxRarity);
		int index = -1;
		for(int i = 0 ; i < rarityValues.Length; i++) {
            if(rarity >= rarityValues[i]) {
                index = i;
            } else {
                break;
            }
		}
		if(index >= 0) {
			item = items[index];
		} else {
			item = null;
		}
	}
    public override string GetMessage() {
        return message;
    }

    public override void Execute() {
		if(item != null) {
            Digger digger = Singleton<GameManager>.Instance.CurrentDigger;
			digger.Inventory.AddItem(item, 1, true, sourceTile == null ? null : sourceTile.gameObject);
		}
	}
}
