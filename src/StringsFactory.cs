/*
 * Loads a localized key-to-text table from a CSV text asset chosen by the device language, and
 * serves lookups, placeholder substitution and random death or notification lines. Awake picks the
 * asset and ReadFile fills the dictionary; only after that are the restart and notification lists
 * built from it, so those lookups depend on that order. Outside the opening and ending scenes the
 * instance registers itself on GameManager, which other code uses to reach it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CsvHandler;

public class StringsFactory : MonoBehaviour
{
	// upgrade constants
	public const string UPGRADE_DIG_POWER = "Dig Power";
	/// <summary>
	/// These are upgrade names as they appear as keys in bonus dictionaries; UpgradeResolver
	/// compares against these values, not against the localization keys.
	/// </summary>
	public const string UPGRADE_DIG_SPEED = "Dig Speed";
	public const string UPGRADE_DURABILITY = "Energy";
	public const string UPGRADE_MAX_DURABILITY = "Max Energy";
	public const string UPGRADE_MOVE_SPEED = "Move Speed";
	public const string UPGRADE_JUMP = "Jump";
	public const string UPGRADE_LIGHT_POWER = "Light Power";
	public const string UPGRADE_LIGHT_DURATION = "Light Duration";
	public const string UPGRADE_SNEAK = "Sneak";
	public const string UPGRADE_HP = "Hp";
	public const string UPGRADE_MAX_HP = "Max Hp";
	public const string UPGRADE_BOMB_RANGE = "Bomb Range";
	public const string UPGRADE_BOMB_DAMAGE = "Bomb Damage";
	public const string UPGRADE_SPIKE_LIFE = "Spike Life";
	public const string UPGRADE_SPIKE_DAMAGE = "Spike Damage";
	public const string UPGRADE_MULTIPLY_BOMB = "Multiply Bomb";
	public const string UPGRADE_MULTIPLY_SPIKE = "Multiply Spike";
	public const string UPGRADE_ADD_BOMB = "Add Bomb";
	public const string UPGRADE_ADD_SPIKE = "Add Spike";

	// treasure constants
	public const string TREASURE_ADD_INV = "Add Inventory";
	public const string TREASURE_ADD_RANDOM_INV = "Add Random Inventory";
	public const string TREASURE_ADD_TRAP = "Add Trap";
	public const string TREASURE_MODIFY_DIGGER = "Modify Digger";
	public const string TREASURE_UNLOCK_STRATA = "Unlock Strata";

	// equipment constants
	public const string ITEM_SPIKE = "Spike";
	public const string ITEM_BOMB = "Bomb";
	public const string ITEM_TIME_BOMB = "TimeBomb";
	public const string ITEM_DECOY = "Decoy";
	public const string ITEM_CAVE_IN = "CaveIn";
	public const string ITEM_COIN = "Coins";
	public const string EQUIP_UPGRADE = "Upgrade";
	public const string EQUIP_HEAD = "Head";
	public const string EQUIP_POWER = "Power";
	public const string EQUIP_DIGGING_TOOL = "Digging Tool";
	public const string EQUIP_LANTERN = "Lantern";
	public const string EQUIP_BELT = "Belt";
	public const string EQUIP_BOOTS = "Boots";
	public const string EQUIP_TRAP = "Trap";

	// pool constants
	public const string POOL_CREATURES = "Creatures";
	public const string POOL_UI = "UI";
	public const string POOL_TRAPS = "Traps";
	public const string POOL_MARKERS = "Markers";
	public const string POOL_HANDLERS = "Handlers";
	public const string POOL_STRINGS = "Strings";

	/// <summary>
	/// There is one CSV asset per supported language, and Awake reads only the one that matches
	/// Application.systemLanguage.
	/// </summary>
	public TextAsset stringsEn;
	public TextAsset stringsFr;
	public TextAsset stringsDe;
	public TextAsset stringsEs;
	public TextAsset stringsCn;
	public TextAsset stringsPt;

	private SystemLanguage language;
	private Dictionary<string, string> strings;
	private List<string> restartStrings;
	private List<string> notifStrings;
	private CsvAssetReader csvReader;

	void Awake()
	{
		language = Application.systemLanguage;
		strings = new Dictionary<string, string>();
		restartStrings = new List<string>();
		notifStrings = new List<string>();
		// Both Chinese variants share stringsCn, and any language without a case falls back to the
		// English table.
		switch (language)
		{
		case SystemLanguage.English:
			{
				csvReader = new CsvAssetReader(stringsEn.text);
				break;
			}
			
		case SystemLanguage.French:
			{
				csvReader = new CsvAssetReader(stringsFr.text);
				break;
			}
			
		case SystemLanguage.Spanish:
			{
				csvReader = new CsvAssetReader(stringsEs.text);
				break;
			}

		case SystemLanguage.German:
		{
			csvReader = new CsvAssetReader(stringsDe.text);
			break;
		}

		case SystemLanguage.Chinese:
		{
			csvReader = new CsvAssetReader(stringsCn.text);
			break;
		}
			
		case SystemLanguage.ChineseSimplified:
		{
			csvReader = new CsvAssetReader(stringsCn.text);
			break;
		}
			
		case SystemLanguage.Portuguese:
		{
			csvReader = new CsvAssetReader(stringsPt.text);
			break;
		}
			
		default:
			{
				csvReader = new CsvAssetReader(stringsEn.text);
				break;
			}
		}
		ReadFile();
		// In the opening and ending scenes the factory still loads its table but is not registered
		// on GameManager.
		if (Application.loadedLevelName != "OpeningScene" 
		    && Application.loadedLevelName != "EndingScene")
		{
			GameManager.Instance.StrFactory = this;
		}
        
        
        // restarting STRINGS are stored here - DIALOG DEATH STRINGS
		restartStrings.Add(GetString("DIAL_DEATH_1"));
		restartStrings.Add(GetString("DIAL_DEATH_2"));
		restartStrings.Add(GetString("DIAL_DEATH_3"));
		restartStrings.Add(GetString("DIAL_DEATH_4"));
		restartStrings.Add(GetString("DIAL_DEATH_5"));
		restartStrings.Add(GetString("DIAL_DEATH_6"));
		restartStrings.Add(GetString("DIAL_DEATH_7"));
		
		// Notification lines come from five fixed keys; a missing key still adds an entry, as an
		// empty string, because GetString returns string.Empty.
		notifStrings.Add(GetString("LOCAL_NOTIF_1"));
		notifStrings.Add(GetString("LOCAL_NOTIF_2"));
		notifStrings.Add(GetString("LOCAL_NOTIF_3"));
		notifStrings.Add(GetString("LOCAL_NOTIF_4"));
		notifStrings.Add(GetString("LOCAL_NOTIF_5"));
	}
	
	public void ReadFile()
	{
		CsvRow row = new CsvRow();
		// The first row read is treated as a header and dropped.
		bool passedFirst = true;
		while (csvReader.ReadRow(row))
		{
			string commentChecker = (string)row[0];
			if(passedFirst)
			{
				passedFirst = false;
				continue;
			}
			// Rows whose first column is blank after trimming are skipped; every other row adds
			// its trimmed first column as key and trimmed second column as value, and
			// Dictionary.Add throws if the same key appears twice.
			if(commentChecker.Trim() == string.Empty)
				continue;
			strings.Add(((string)row[0]).Trim(), ((string)row[1]).Trim());
		}
	}
	
	/// <summary>
	/// The lookup is exact and case-sensitive; an unknown key is logged with the current language
	/// and yields an empty string instead of throwing.
	/// </summary>
	public string GetString(string key)
	{
		if(strings.ContainsKey(key))
		{
			return strings[key];
		}
		else
		{
			Debug.Log("No string found: " + language.ToString() + " " + key);
			return string.Empty;
		}
	}

    /// <summary>
    /// Replaces {0}, {1} and so on in the stored text with the modifiers in order, e.g. "Got {0} of
    /// {1}" with "3", "5" becomes "Got 3 of 5"; every occurrence of a placeholder is replaced, and
    /// placeholders without a matching modifier stay as written.
    /// </summary>
    public string GetString(string key, params string[] modifiers)
    {
        if (strings.ContainsKey(key))
        {
            string ret = strings[key];

            for(int i = 0; i < modifiers.Length; i++)
            {
                string toFind = "{" + i.ToString() + "}";
                ret = ret.Replace(toFind, modifiers[i]);
            }

            return ret;
        }
        else
        {
            Debug.Log("No string found: " + language.ToString() + " " + key);
            return string.Empty;
        }
    }
	
	public string GetRestartString()
	{
		// Random.Range with integer bounds excludes the upper bound, so the index runs from 0 to
		// Count - 1 over the seven death lines.
		return restartStrings[UnityEngine.Random.Range(0, restartStrings.Count)];
	}
	public string GetLocalNotifString()
	{
		return notifStrings[UnityEngine.Random.Range(0, notifStrings.Count)];
	}
}
