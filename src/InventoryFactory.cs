/*
 * Reads the item table from a CSV text asset into ItemData records keyed by item name, and keeps
 * per-slot name lists in file order so that an item's position in its list is its level. Awake
 * builds all of this, registers the component as GameManager's InvFactory, and then counts the
 * scene's finite treasures that grant a known item. Other code queries items by name or by slot
 * and level, lists them by structure, and reads a price from the Coins entry of a recipe.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CsvHandler;

public enum EquipmentSlot
{ 
	NONE, 

	UPGRADE, 
	HEAD, 

	DIGGING_TOOL, 
	LANTERN, 
	BELT, 
	POWER, 
	BOOTS, 

	TIME_BOMB, 
	SPIKE, 
	CAVE_IN, 
	BOMB 
}

public class InventoryFactory : MonoBehaviour
{
	#region Initialization

	[SerializeField] private TextAsset itemListFile;
	
	private Dictionary<string, ItemData> itemList;
	
	private List<string> diggingTools;
	private List<string> lanterns;
	private List<string> boots;
	private List<string> powerPacks;
	private List<string> bombs;
	private List<string> timeBombs;
	private List<string> spikes;
	private List<string> caveIns;

	private CsvAssetReader csvReader;

	/// <summary>
	/// Static, so it is created only when the first instance wakes and then shared by all
	/// instances.
	/// </summary>
	public static List<KeyValuePair<string, int>> titleItems;

	void Awake()
	{
		if(titleItems == null)
			titleItems = new List<KeyValuePair<string, int>>();

		itemList = new Dictionary<string, ItemData>();
		diggingTools = new List<string>();
		lanterns = new List<string>();
		boots = new List<string>();
		powerPacks = new List<string>();
		bombs = new List<string>();
		timeBombs = new List<string>();
		spikes = new List<string>();
		caveIns = new List<string>();

		csvReader = new CsvAssetReader(itemListFile.text);
		ReadFile();
		
		Singleton<GameManager>.Instance.InvFactory = this;

		// Count total FT
		TileTreasure[] treasures = UnityEngine.Object.FindObjectsOfType<TileTreasure>();

		// ItemExists reads itemList, which is why this count has to follow ReadFile.
		foreach(TileTreasure tt in treasures)
		{
			if(tt.finite && tt.CommandName == "Add Inventory" && ItemExists(tt.ParamList[0])) // Add only inventory FT's
				if(tt.GetComponent<StrataTile>() != null) // must have strata tile script
					Singleton<GameManager>.Instance.CurrentStrata.TotalFTNum++;
		}
	}
	
	/// <summary>
	/// Only the eight listed slots get a level list; NONE, UPGRADE, HEAD and BELT items are stored
	/// by name only, so GetItemByLevel finds nothing for them.
	/// </summary>
	public void StoreLevel(ItemData data, string name)
	{
		switch(data.slot)
		{
		case EquipmentSlot.DIGGING_TOOL: diggingTools.Add(name); break;
		case EquipmentSlot.LANTERN: lanterns.Add(name); break;
		case EquipmentSlot.BOOTS: boots.Add(name); break;
		case EquipmentSlot.POWER: powerPacks.Add(name); break;
			
		case EquipmentSlot.TIME_BOMB: timeBombs.Add(name); break;
		case EquipmentSlot.BOMB: bombs.Add(name); break;
		case EquipmentSlot.CAVE_IN: caveIns.Add(name); break;
		case EquipmentSlot.SPIKE: spikes.Add(name); break;
		}
	}
	
	/// <summary>
	/// Callers set data.slot first; the matched item is then copied into data. Only the upper bound
	/// is checked, so level must not be negative. With three lantern rows, level 2 gives the third
	/// row and level 3 returns false.
	/// </summary>
	public bool GetItemByLevel(ref ItemData data, int level)
	{
		string name = null;
		if(data.slot == EquipmentSlot.DIGGING_TOOL && level < diggingTools.Count) name = diggingTools[level];
		else if(data.slot == EquipmentSlot.LANTERN && level < lanterns.Count) name = lanterns[level];
		else if(data.slot == EquipmentSlot.BOOTS && level < boots.Count) name = boots[level];
		else if(data.slot == EquipmentSlot.POWER && level < powerPacks.Count) name = powerPacks[level];
		else if(data.slot == EquipmentSlot.TIME_BOMB && level < timeBombs.Count) name = timeBombs[level];
		else if(data.slot == EquipmentSlot.BOMB && level < bombs.Count) name = bombs[level];
		else if(data.slot == EquipmentSlot.CAVE_IN && level < caveIns.Count) name = caveIns[level];
		else if(data.slot == EquipmentSlot.SPIKE && level < spikes.Count) name = spikes[level];
		
		if(name == null)
			return false;
		
		return GetItemData(ref data, name);
	}

	private void ReadFile()
	{
		CsvRow row = new CsvRow();
		// The first row is treated as a header and dropped.
		bool skip = true;

		while(csvReader.ReadRow(row))
		{
			string name = (string)row[0];
			if(skip)
			{
				skip = false;
				continue;
			}
			
			// A blank name skips the row, but the key stored below is the untrimmed first column,
			// and a repeated name makes Dictionary.Add throw ArgumentException.
			if(name.Trim() == string.Empty)
				continue;
				
			ItemData data = new ItemData();
			data.name = name;
			data.description = ((string)row[1]).Trim();
			data.collection = ((string)row[2]).Trim();
			data.structName = ((string)row[3]).Trim();
			data.slot = GetSlot(((string)row[4]).Trim());
			data.recipe = new Dictionary<string, int>();
			data.bonus = new Dictionary<string, string>();
			
			ParseRecipe(data.recipe, row);
			// Bonus columns are read only from rows with at least 14 cells.
			if(row.Count >= 14)
				ParseBonus(data.bonus, row);
				
			itemList.Add(name, data);
			StoreLevel(data, name);
		}
	}

	public void ParseRecipe(Dictionary<string, int> recipe, CsvRow row)
	{
		// Reads name and count pairs from ITEM_RECIPE_INDEX on; with a start of 5 and a maximum of
		// 3, i takes 5, 7 and 9, reading cells 5 to 10. A blank name skips its pair, and a count
		// that is not an integer makes int.Parse throw.
		for(int i = Constants.ITEM_RECIPE_INDEX; i < Constants.ITEM_RECIPE_INDEX + (Constants.MAX_ITEM_RECIPE * 2) - 1; i += 2)
		{
			if(((string)row[i]).Trim() != string.Empty)
				recipe.Add(((string)row[i]).Trim(), int.Parse((string)row[i + 1]));
		}
	}

	public void ParseBonus(Dictionary<string, string> bonus, CsvRow row)
	{
		// The loop ends at the smaller of row.Count and the last pair's name index plus one; with
		// a start of 14 and a maximum of 2, finalIndex is 17 and index takes 14 and 16.
		int finalIndex = Constants.ITEM_BONUS_INDEX + (Constants.MAX_ITEM_BONUS * 2) - 1;
		int iterations = row.Count < finalIndex ? row.Count : finalIndex;

		for(int index = Constants.ITEM_BONUS_INDEX; index < iterations; index += 2)
		{
			if(((string)row[index]).Trim() != string.Empty)
				bonus.Add(((string)row[index]).Trim(), ((string)row[index + 1]).Trim());
		}
	}

	#endregion
	
	/// <summary>
	/// Matching is exact and case-sensitive; any other text, an empty cell included, gives NONE,
	/// which StoreLevel ignores.
	/// </summary>
	public EquipmentSlot GetSlot(string key)
	{
		EquipmentSlot slot = EquipmentSlot.NONE;
		
		if(key == "Upgrade") slot = EquipmentSlot.UPGRADE;
		else if(key == "Head") slot = EquipmentSlot.HEAD;
		else if(key == "Power") slot = EquipmentSlot.POWER;
		else if(key == "Digging Tool") slot = EquipmentSlot.DIGGING_TOOL;
		else if(key == "Lantern") slot = EquipmentSlot.LANTERN;
		else if(key == "Belt") slot = EquipmentSlot.BELT;
		else if(key == "Boots") slot = EquipmentSlot.BOOTS;
		else if(key == "TimeBomb") slot = EquipmentSlot.TIME_BOMB;
		else if(key == "Spike") slot = EquipmentSlot.SPIKE;
		else if(key == "CaveIn") slot = EquipmentSlot.CAVE_IN;
		else if(key == "Bomb") slot = EquipmentSlot.BOMB;
		
		return slot;
	}
	
	public int GetPrice(string item)
	{
		if(itemList.ContainsKey(item))
		{
			Dictionary<string, int> recipe = itemList[item].recipe;
			if(recipe.ContainsKey("Coins"))
				return recipe["Coins"];
		}
		
		return 0;
	}

	public void LogItems()
	{
		foreach(KeyValuePair<string, ItemData> entry in itemList)
		{
			Debug.Log("=============================");
			Debug.Log("Name: " + entry.Key);
			Debug.Log("Collection: " + entry.Value.collection);
			Debug.Log("Structure Name: " + entry.Value.structName);
			Debug.Log("Equipment Slot: " + entry.Value.slot.ToString());
			int ctr = 1;
			foreach(KeyValuePair<string, int> recipe in entry.Value.recipe)
			{
				Debug.Log("Recipe " + ctr.ToString() + ": " + recipe.Value.ToString() + " " + recipe.Key.ToString());
				ctr++;
			}

			ctr = 1;
			foreach(KeyValuePair<string, string> bonus in entry.Value.bonus)
			{
				Debug.Log("Bonus " + ctr.ToString() + ": " + bonus.Value.ToString() + " " + bonus.Key.ToString());
				ctr++;
			}

			Debug.Log("+++++++++++++++++++++++++");
		}
	}
	
	/// <summary>
	/// On a miss, data keeps whatever the caller passed in.
	/// </summary>
	public bool GetItemData(ref ItemData data, string name)
	{
		if(itemList.ContainsKey(name))
		{
			data = itemList[name];
			return true;
		}
		else
			return false;
	}

	/// <summary>
	/// A null or empty structName returns every item; each call builds a new list.
	/// </summary>
	public List<KeyValuePair<string, ItemData>> GetItemList(string structName = null)
	{
		List<KeyValuePair<string, ItemData>> itemStructList = new List<KeyValuePair<string, ItemData>>();
		
		foreach(KeyValuePair<string, ItemData> item in itemList)
		{
			if(!String.IsNullOrEmpty(structName))
			{
				if(item.Value.structName != structName)
				   continue;
			}
			   
			itemStructList.Add(item);
		}
		
		return itemStructList;
	}

	/// <summary>
	/// The sprite key here is the item's collection column, or null for an unknown item.
	/// </summary>
	public string GetItemSprite(string item)
	{
		
		if(itemList.ContainsKey(item))
			return itemList[item].collection;
		
		return null;
	}

	public bool ItemExists(string itemName)
	{
		return itemList.ContainsKey(itemName);
	}

	public static bool IsTrap(EquipmentSlot slot)
	{
		return slot == EquipmentSlot.BOMB ||
				slot == EquipmentSlot.TIME_BOMB ||
				slot == EquipmentSlot.CAVE_IN ||
				slot == EquipmentSlot.SPIKE;
	}
}
