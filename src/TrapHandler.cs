/*
 * Inventory of trap items for the digger, with four slots that each hold one trap type, a level
 * and a capacity. Traps enter through EquipTrap or EquipByLevel, which clamp the added count to
 * the slot's capacity and also report it to the equipment handler, so SetEquipmentHandler must be
 * called before any trap is added. UpgradeItem records a real-time start per slot. Update, polled
 * each frame, equips the next level at full capacity once ITEM_UPGRADE_TIME has passed.
 * HasResource checks the digger's main inventory for the next level's recipe.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapHandler : InventoryHandler {
	public Dictionary<EquipmentSlot,int> levels;
	public Dictionary<EquipmentSlot,string> traps;
	//if something was recently upgraded, then it cannot be upgraded again until
	//this time elapses.
    public Dictionary<EquipmentSlot, float> upgradeTimers;
    public int upgradeCount;

    private StrataHUDManager strataHud;
	private Dictionary<EquipmentSlot,int> capacity;
	private EquipmentHandler equipment;
	private InventoryFactory invFactory;
	private InventoryHandler inv;

	/// <summary>
	/// Reads the HUD, the item factory and the current digger's inventory from GameManager, so a
	/// digger must exist when this is built.
	/// </summary>
	public TrapHandler() {
        strataHud = Singleton<GameManager>.Instance.StrataHud;
		levels = new Dictionary<EquipmentSlot,int>();
		traps = new Dictionary<EquipmentSlot,string>();
		capacity = new Dictionary<EquipmentSlot,int>();
        upgradeTimers = new Dictionary<EquipmentSlot, float>();
		invFactory = Singleton<GameManager>.Instance.InvFactory;
        inv = Singleton<GameManager>.Instance.CurrentDigger.Inventory;

		InitTraps();
		InitCapacity();
	}

    //Init the level of all traps.
	public void InitTraps() {
		levels = new Dictionary<EquipmentSlot,int>();
		// -1 is the starting level, so the first upgrade asks the factory for level 0.
		levels.Add(EquipmentSlot.BOMB,-1);
		levels.Add(EquipmentSlot.TIME_BOMB,-1);
		levels.Add(EquipmentSlot.SPIKE,-1);
		levels.Add(EquipmentSlot.CAVE_IN,-1);
	}

    public void Update() {
        List<EquipmentSlot> toRemove = new List<EquipmentSlot>();
        foreach (var upgradeTimer in upgradeTimers) {
            if (Time.realtimeSinceStartup - upgradeTimer.Value >= Constants.ITEM_UPGRADE_TIME) {
                int currLevel = levels[upgradeTimer.Key];
                this.EquipByLevel(upgradeTimer.Key, currLevel + 1, capacity[upgradeTimer.Key]);
                this.FillTrap(upgradeTimer.Key);
                toRemove.Add(upgradeTimer.Key);
            }
        }

        // Finished slots are removed after the loop because changing a Dictionary while
        // enumerating it throws.
        foreach (var slot in toRemove) {
            upgradeTimers.Remove(slot);
        }
    }

    public void SetEquipmentHandler(EquipmentHandler equipment) {
		this.equipment = equipment;
	}

    //Init capacity of all traps of the digger.
	private void InitCapacity() {
        capacity.Add(EquipmentSlot.BOMB, Constants.CAPACITY_BOMB);
        capacity.Add(EquipmentSlot.SPIKE, Constants.CAPACITY_SPIKE);
        capacity.Add(EquipmentSlot.TIME_BOMB, Constants.CAPACITY_TIMEBOMB);
		capacity.Add(EquipmentSlot.CAVE_IN,Constants.CAPACITY_CAVE_IN);
	}

    //Modify capacity of a trap.
	public void SetCapacity(EquipmentSlot slot, int trapNum) {
		if(capacity.ContainsKey(slot)) {
			capacity[slot] = trapNum;
		} else {
			capacity.Add(slot, trapNum);
		}
	}

    //Get capacity of a trap.
	public int GetCapacity(EquipmentSlot slot) {
		if(!capacity.ContainsKey(slot)) {
			return 0;
		}
        return capacity[slot];
	}

    /// <summary>
    /// Calling this again for a slot that is already upgrading restarts its timer from now.
    /// </summary>
    public void UpgradeItem(EquipmentSlot slot) {
        if (upgradeTimers.ContainsKey(slot)) {
            upgradeTimers[slot] = Time.realtimeSinceStartup;
        } else {
            upgradeTimers.Add(slot, Time.realtimeSinceStartup);
        }
        upgradeCount++;
        GAHelper.PushUpgradeCountEvent(upgradeCount);
    }

    //Equips a trap based on level.
    public void EquipByLevel(EquipmentSlot slot, int level, int num = 1) {
        ItemData itemData = new ItemData();
        itemData.slot = slot;
        // The level is stored only when the factory has an item for that slot and level; otherwise
        // nothing changes.
        if (invFactory.GetItemByLevel(ref itemData, level)) {
            this.EquipTrap(slot, itemData.name, num);
            levels[slot] = level;
        }
    }

	//Equip a trap.
    public void EquipTrap(EquipmentSlot slot, string name, int num, GameObject targetObj = null) {
		bool equipped = false;
        ItemData trap = new ItemData();
		invFactory.GetItemData(ref trap,name);

		// The slot's capacity is reset from the trap's Capacity bonus on every equip.
		capacity[slot] = int.Parse(trap.bonus["Capacity"]);

		if(traps.ContainsKey(slot)) {
			equipped = traps[slot] != name;
		} else {
			traps.Add(slot,name);
		}

		//remove the previous trap from the items if the trap in the slot changes.
		if(equipped) {
			items.Remove(traps[slot]);
			traps[slot] = name;
		}

        AddTrap(slot, name, num, targetObj);
	}

    //Adds a trap based on type and the current capacity of the slot assigned to the trap.
	//Called in #EquipTrap.
    public void AddTrap(EquipmentSlot slot, string item, int num, GameObject targetObj) {
        // Adds only up to the room left. Example: with capacity 5, 3 held and num 4, the remainder
        // is 2, so 2 are added to this inventory and to the equipment stash.
        int remainder = capacity[slot];

        if (items.ContainsKey(item)) {
            remainder -= items[item];
        }

        if (num > remainder) {
            this.AddItem(item, remainder, true, targetObj);
            equipment.AddToStash(item, remainder);
        } else {
            this.AddItem(item, num, true, targetObj);
            equipment.AddToStash(item, num);
        }

        if (strataHud) {
            strataHud.RefreshTrapButtons();
        }
    }

	public void UseTrap(string item, int num = 1) {
		UseItem(item, num);
        if (strataHud) {
            strataHud.RefreshTrapButtons();
        }
	}

    //Refills the trap in the slot to its capacity.
    public void FillTrap(EquipmentSlot slot) {
        if (!traps.ContainsKey(slot)) {
            Debug.Log("Trap does not exist");
            return;
        }
        // Sets the count straight to capacity, without the equipment stash call or HUD refresh
        // that AddTrap makes.
        items[traps[slot]] = capacity[slot];
    }

	public void FillAllTraps() {
		foreach(KeyValuePair<EquipmentSlot,string> kvp in traps) {
			FillTrap(kvp.Key);
		}
	}

	public string GetTrapLabel(EquipmentSlot slot) {
		string label = null;
		switch(slot) {
			case EquipmentSlot.BOMB:
				label = "Bomb";
				break;
			case EquipmentSlot.TIME_BOMB:
				label = "TimeBomb";
				break;
			case EquipmentSlot.SPIKE:
				label = "Spike";
				break;
			case EquipmentSlot.CAVE_IN:
				label = "CaveIn";
				break;
		}
		return label;
	}

    public float PollUpgrade(EquipmentSlot slot) {
        if (upgradeTimers.ContainsKey(slot)) {
            // Fraction of the upgrade time elapsed. It is 1.0 when no upgrade is pending, and it
            // can pass 1.0 until Update finishes the upgrade.
            return (Time.realtimeSinceStartup - upgradeTimers[slot]) / Constants.ITEM_UPGRADE_TIME;
        }

        return 1.0f;
    }

    public bool HasResource(EquipmentSlot slot) {
        ItemData next = new ItemData();
        next.slot = slot;
        
        // False when the factory has no next level, or when any recipe ingredient is short in the
        // digger's inventory.
        if (invFactory.GetItemByLevel(ref next, levels[slot] + 1)) {
            foreach (var itemReq in next.recipe) {
                int num = inv.GetItemNum(itemReq.Key);
                int reqNum = itemReq.Value;
                if (num < reqNum) {
                    return false;
                }
            }

            return true;
        }

        return false;
    }
}
