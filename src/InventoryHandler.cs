/*
 * Keeps item counts by name, and pushes the Coins total to the meta HUD whenever AddItem or
 * UseItem changes it.
 */
using System.Collections.Generic;

using UnityEngine;

public class InventoryHandler
{
#region Data
	protected Dictionary<string, int> items;
#endregion

#region Initialization

	protected MetaHUDManager metaHud;
	
	public InventoryHandler()
	{
		items = new Dictionary<string, int>();
		metaHud = Singleton<GameManager>.Instance.MetaHud;
	}

#endregion


	public void AddCoins(int num, bool verbose = true)
	{
		int originalCoin = 0;
		if(items.ContainsKey("Coins"))
			originalCoin = items["Coins"];
		
		AddItem("Coins", num, verbose);

		// Logs coins earned only if it crosses 1k and 10k thresholds
		if(originalCoin < 1000 && items["Coins"] >= 1000 || originalCoin < 10000 && items["Coins"] >= 10000)
		    GAHelper.PushEarnCoinsEvent(items["Coins"]);
	}

	public void AddItem(string item, int num = 1, bool verbose = true, GameObject targetObj = null)
	{
		if(items.ContainsKey(item))
			items[item] += num;
		else
			items.Add(item, num);
		
		if(metaHud && item == "Coins")
			metaHud.UpdateCoinValue(items[item]);
	}

	/// <summary>
	/// Asking for more than is held logs and changes nothing; an unknown item is ignored without a
	/// message.
	/// </summary>
	public void UseItem(string item, int num = 1)
	{
		if(items.ContainsKey(item))
		{
			if(num <= items[item])
				items[item] -= num;
			else
				Debug.Log("Insufficient number of item: " + item);

			if(metaHud && item == "Coins")
				metaHud.UpdateCoinValue(items[item]);
		}
	}

	/// <summary>
	/// There is no lower bound here: a count can go below zero, and the entry is dropped only at
	/// exactly zero.
	/// </summary>
	public void RemoveItemEntry(string item, int num = 1)
	{
		if(items.ContainsKey(item))
		{
			items[item] -= num;
			if(items[item] == 0)
				items.Remove(item);
		}
	}

	public int GetItemNum(string item)
	{
		if(items.ContainsKey(item))
			return items[item];

		return 0;
	}

	public Dictionary<string, int> GetItemList()
	{
		return items;
	}
	
	/// <summary>
	/// The coin total survives the clear; with no coins held, a Coins entry of 0 is created.
	/// </summary>
	public void ClearItems()
	{
		int coinValue = 0;
		if(items.ContainsKey("Coins"))
			coinValue = items["Coins"];
			
		items.Clear();
		AddItem("Coins", coinValue);
	}
}
