/*
 * Tracks the digger's equipped item per slot, a stash of owned item names with counts, a list of
 * applied upgrade names, and a level per upgradable slot. Upgrades run on timers: UpgradeItem
 * starts a real-time timer, and Update, called each frame, moves the slot to its next level once
 * the timer runs out and applies that item's bonus. Item details come from the shared
 * InventoryFactory, bonuses are applied and reverted through UpgradeResolver, and resource checks
 * read the current digger's inventory.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class EquipmentHandler
{

#region Updates

	/// <summary>
	/// Current level per slot; -1 means no level has been equipped yet, so the next level is 0.
	/// </summary>
	public Dictionary<EquipmentSlot, int> levels;
	/// <summary>
	/// Start time of each running upgrade in realtimeSinceStartup seconds; a slot has an entry only
	/// while it is upgrading.
	/// </summary>
	public Dictionary<EquipmentSlot, float> upgradeTimers;
	public int upgradeCount;
	
#endregion

#region Data

	private Dictionary<EquipmentSlot, string> equipment;
	private Dictionary<string, int> stash;
	private ArrayList upgrades;

#endregion

#region Updates

	InventoryFactory invFactory;
	private InventoryHandler inv;

#endregion

#region Initialization
	/// <summary>
	/// GameManager must already hold InvFactory and CurrentDigger, since both are read once here
	/// and kept.
	/// </summary>
	public EquipmentHandler()
	{
		equipment = new Dictionary<EquipmentSlot, string>();
		upgradeTimers = new Dictionary<EquipmentSlot, float>();
		stash = new Dictionary<string, int>();
		upgrades = new ArrayList();
		
		invFactory = Singleton<GameManager>.Instance.InvFactory;
		inv = Singleton<GameManager>.Instance.CurrentDigger.Inventory;
		
		InitEquipments();
	}

	public void InitEquipments()
	{
		levels = new Dictionary<EquipmentSlot, int>();
		levels.Add(EquipmentSlot.DIGGING_TOOL, -1);
		levels.Add(EquipmentSlot.LANTERN, -1);
		levels.Add(EquipmentSlot.BOOTS, -1);
		levels.Add(EquipmentSlot.POWER, -1);
	}

#endregion

	public void Update()
	{
		List<EquipmentSlot> upgradedSlot = new List<EquipmentSlot>();
		
		foreach(KeyValuePair<EquipmentSlot, float> timer in upgradeTimers)
		{
			if(Time.realtimeSinceStartup - timer.Value >= Constants.ITEM_UPGRADE_TIME)
			{
				int level = levels[timer.Key];
				EquipByLevel(timer.Key, level + 1);
				ResolveEquipment(timer.Key);
				upgradedSlot.Add(timer.Key);
			}
		}
		
		// Finished timers are removed after the loop, because removing from upgradeTimers while
		// enumerating it would throw.
		foreach(EquipmentSlot slot in upgradedSlot)
			upgradeTimers.Remove(slot);
	}

	/// <summary>
	/// Reverts the bonus of the slot's item without removing the entry; the slot must be equipped
	/// or the lookup throws KeyNotFoundException.
	/// </summary>
	public void Unequip(EquipmentSlot slot)
	{
		ItemData data = new ItemData();

		if(invFactory.GetItemData(ref data, equipment[slot]))
			UpgradeResolver.ResolveDowngrade(data.bonus);
	}

	public bool HasEquipmentType(EquipmentSlot slot)
	{
		if(equipment.ContainsKey(slot))
			return true;

		foreach(KeyValuePair<string, int> item in stash)
		{
		    ItemData data = new ItemData();
			if(invFactory.GetItemData(ref data, item.Key))
				if(data.slot == slot)
					return true;
		}
		return false;
	}

	/// <summary>
	/// Calling again for a slot already upgrading restarts its timer, yet upgradeCount still rises
	/// on every call.
	/// </summary>
	public void UpgradeItem(EquipmentSlot slot)
	{
		if(upgradeTimers.ContainsKey(slot))
			upgradeTimers[slot] = Time.realtimeSinceStartup;
		else
			upgradeTimers.Add(slot, Time.realtimeSinceStartup);
		upgradeCount++;
		
		GAHelper.PushUpgradeCountEvent(this.upgradeCount);
	}

	public void EquipByLevel(EquipmentSlot slot, int level)
	{
		ItemData data = new ItemData();
		data.slot = slot;

		// data.slot is set first because GetItemByLevel uses it to pick the level list.
		if(invFactory.GetItemByLevel(ref data, level))
		{
			AddEquipment(slot, data.name, true);
			levels[slot] = level;
		}
	}

	/// <summary>
	/// With an occupied slot, equipItem true reverts the old bonus and swaps the name without
	/// stashing it, while false only stashes it; an empty slot is both equipped and stashed
	/// whatever equipItem is.
	/// </summary>
	public void AddEquipment(EquipmentSlot slot, string name, bool equipItem = true)
	{
		if(equipment.ContainsKey(slot))
		{
			if(equipItem)
			{
				 Unequip(slot);
				equipment[slot] = name;
			}
			else
				AddToStash(name);
		}
		else
		{
			equipment.Add(slot, name);
			AddToStash(name);
		}
	}

	public void ResolveEquipments()
	{
		foreach(KeyValuePair<EquipmentSlot, string> equip in equipment)
			ResolveEquipment(equip.Key);

		foreach(string upgrade in upgrades)
		{
		    ItemData data = new ItemData();
			if(invFactory.GetItemData(ref data, upgrade))
				UpgradeResolver.ResolveUpgrade(data.bonus);
		}
	}

	public void ResolveEquipment(EquipmentSlot slot)
	{
		if(equipment.ContainsKey(slot))
		{
		    ItemData data = new ItemData();
			if(invFactory.GetItemData(ref data, equipment[slot]))
				UpgradeResolver.ResolveUpgrade(data.bonus);
		}
	}

	public void AddUpgrade(string name)
	{
		upgrades.Add(name);
	}

	public void AddToStash(string name, int num = 1)
	{
		if(stash.ContainsKey(name))
			stash[name] += num;
		else
			stash.Add(name, num);
	}

	/// <summary>
	/// The name must be in the stash or the decrement throws; the entry is dropped when its count
	/// reaches exactly zero.
	/// </summary>
	public void RemoveFromStash(string name)
	{
		stash[name]--;
		if(stash[name] == 0)
			stash.Remove(name);
	}

	public Dictionary<EquipmentSlot, string> EquipmentList { get { return equipment; } }
	public Dictionary<string, int> Stash { get { return stash; } }
	public ArrayList Upgrades { get { return upgrades; } }

	/// <summary>
	/// Returns the elapsed share of the upgrade time, e.g. 0.5 when half of ITEM_UPGRADE_TIME has
	/// passed, and 1 with no timer; it can pass 1 until the next Update removes the timer.
	/// </summary>
	public float PollUpgrade(EquipmentSlot slot)
	{
		if(upgradeTimers.ContainsKey(slot))
			return (Time.realtimeSinceStartup - upgradeTimers[slot]) / Constants.ITEM_UPGRADE_TIME;
		else
			return 1f;
	}

	public bool HasResource(EquipmentSlot slot)
	{
	    ItemData data = new ItemData();
		data.slot = slot;
	
		// Checks the recipe of the next level, which is level 0 from the starting -1; a missing
		// level gives false.
		if(invFactory.GetItemByLevel(ref data, levels[slot] + 1))
		{
			foreach(KeyValuePair<string, int> resource in data.recipe)
			{
				int itemNum = inv.GetItemNum(resource.Key);
				int recipeNum = resource.Value;
				
				if(itemNum < recipeNum)
					return false;
			}
			return true;
		}
		
		return false;
	}
}
