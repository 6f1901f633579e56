/*
 * Loads the stage table from a CSV asset into a dictionary of locked stages keyed by the first
 * column, and moves entries to the unlocked dictionary as they unlock. OnSpawned builds both
 * dictionaries and parses the file before it registers itself with GameManager and loads saved
 * unlock state.
 */
using UnityEngine;
using System.Collections.Generic;
using CsvHandler;

public class StrataData {
	public string sceneName;
	public string world;
	public string worldIndex;
	/// <summary>
	/// Position among data rows in file order, counting from 0. The header row and rows with a
	/// blank key do not advance it.
	/// </summary>
	public int index;
}

public class StrataFactory : MonoBehaviour {

	[SerializeField]
	private TextAsset strataCsv = null;

	private Dictionary<string, StrataData> lockedList;
	private Dictionary<string, StrataData> unlockedList;

	private CsvAssetReader csvReader;

	private void OnSpawned () {
		lockedList = new Dictionary<string, StrataData>();
		unlockedList = new Dictionary<string, StrataData>();
		csvReader = new CsvAssetReader(strataCsv.text);
		ReadFile();
		Singleton<GameManager>.Instance.Stages = this;
		Singleton<GameManager>.Instance.SaveUtil.LoadUnlockStrata();
	}

	public void UpdateDescription() {
		bool loaded = false;
		foreach(KeyValuePair<string, StrataData> kvp in unlockedList) {
			// Unlocked stages are searched first. If the current scene is in neither dictionary,
			// currentStrataData keeps its previous value.
			if (kvp.Value.sceneName == Application.loadedLevelName) {
				Strata.currentStrataData = kvp.Value;
				loaded = true;
				break;
			}
		}

		if (!loaded) {
			foreach(KeyValuePair<string, StrataData> kvp in lockedList) {
				if (kvp.Value.sceneName == Application.loadedLevelName) {
					Strata.currentStrataData = kvp.Value;
					loaded = true;
					break;
				}
			}
		}
	}

	private void ReadFile() {
		int i = 0;
		CsvRow row = new CsvRow();
		bool first = true;
		while(csvReader.ReadRow(row)) {
			string k = (string)row[0];
			// The first row is treated as a header and skipped.
			if (first) {
				first = false;
			} else {
	            // Rows whose key is blank after trimming are skipped. The key itself is stored
	            // untrimmed, and a repeated key makes Add throw.
	            if (k.Trim() == string.Empty) {
	                continue;
	            }

	            StrataData d = new StrataData();
	            d.sceneName = ((string)row[1]).Trim();
	            d.world = ((string)row[2]).Trim();
	            d.worldIndex = ((string)row[3]).Trim();
	            d.index = i;
	            i++;

		        lockedList.Add(k, d);
		    }
		}
	}

	public Dictionary<string, StrataData> LockedList { get {
		return lockedList;
	} }
	public Dictionary<string, StrataData> UnlockedList { get {
		return unlockedList;
	} }

	public void UnlockStage(string name, bool verbose = true) {
		if (lockedList.ContainsKey(name)) {
			StrataData d = lockedList[name];
			unlockedList.Add(name, d);
			lockedList.Remove(name);

			if (verbose) {
				Singleton<GameManager>.Instance.PushNotifMessage("Unlock Strata: " + name);
			}

			// Unlocking these main stages also unlocks a bonus stage, with no notification. The
			// recursive call does nothing if that bonus is already unlocked or not in the table.
			if (name == "Strata 4") {
				UnlockStage("BonusStrata 1", false);
			} else if (name == "Strata 6") {
				UnlockStage("BonusStrata 2", false);
			} else if (name == "Strata 12") {
				UnlockStage("BonusStrata 3", false);
			} else if (name == "Strata 24") {
				UnlockStage("BonusStrata 4", false);
			}
		}
	}

	/// <summary>
	/// Scans the unlocked dictionary and returns the entry with the highest index; for example,
	/// indices 0, 3 and 1 give the entry with 3. With nothing unlocked, it returns the default
	/// pair, whose key and value are null.
	/// </summary>
	public KeyValuePair<string, StrataData> GetLastLocked() {
		int i = 0;
		KeyValuePair<string, StrataData> k = new KeyValuePair<string, StrataData>();
		foreach(KeyValuePair<string, StrataData> kvp in unlockedList) {
			if (kvp.Value.index >= i) {
				k = kvp;
				i = kvp.Value.index;
			}
		}

		return k;
	}
}
