/*
 * Builds, at Start, a table from the stage names "Strata 1" through "Strata 31" to lists of
 * localized lines taken from the GameManager's string factory, then hands one of those lists to
 * the DialogueTrigger on the same object. The handover happens when a collider carrying a Digger
 * enters this object's trigger, or whenever another script calls UpdateDialogues. GetDialogue
 * picks the list by asking GameManager.Stages for the key of GetLastLocked, and yields null when
 * no stage is unlocked or that key has no entry. Start must run before either public method, since
 * messages and dialogueTrigger stay null until then.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The attribute makes Unity add a DialogueTrigger whenever this component is added, so the
/// GetComponent call in Start always has one to store.
/// </summary>
[RequireComponent(typeof(DialogueTrigger))]
public class StrataDialogue : MonoBehaviour {

	/// <summary>
	/// Keys are the stage names that GameManager.Stages reports; values are the resolved display
	/// strings, in the order they are handed to DialogueTrigger. Being public, it can be replaced
	/// or edited from outside after Start.
	/// </summary>
	public Dictionary<string, List<string>> messages;
	/// <summary>
	/// Cached in Start and written to by UpdateDialogues.
	/// </summary>
	DialogueTrigger dialogueTrigger;

	// Use this for initialization
	void Start () {
		dialogueTrigger = GetComponent<DialogueTrigger>();

		// A fresh dictionary on each Start; Dictionary.Add throws on a repeated key, so each stage
		// name below must be added only once.
		messages = new Dictionary<string, List<string>>();

		// Each GetString call resolves its key right here, so the stored text is the string
		// factory's output at Start time and later lookups do not refresh it. Strata 1 gets a
		// single line.
		List<string> msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_1"));
		messages.Add("Strata 1", msg);

		//-----
		msg = new List<string>();
		// From here on, msg is bound to a new list before each stage so no two stages share a list
		// object; reusing the previous list would instead append these lines to the stage already
		// added.
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA2_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_1"));
		messages.Add("Strata 2", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA3_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_3"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_2"));
		messages.Add("Strata 3", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA4_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_3"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_1"));
		messages.Add("Strata 4", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA5_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_3"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_3"));
		messages.Add("Strata 5", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA6_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_4"));
		messages.Add("Strata 6", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA7_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_6"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_1"));
		messages.Add("Strata 7", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA8_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_6"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_6"));
		messages.Add("Strata 8", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA9_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_3"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_4"));
		messages.Add("Strata 9", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA10_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_MODERN_6"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_5"));
		messages.Add("Strata 10", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA11_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_6"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_7"));
		messages.Add("Strata 11", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA12_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_6"));
		messages.Add("Strata 12", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA13_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_3"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_5"));
		messages.Add("Strata 13", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA14_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_3"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_8"));
		messages.Add("Strata 14", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA15_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_3"));
		messages.Add("Strata 15", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA16_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_6"));
		messages.Add("Strata 16", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA17_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_6"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_7"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_4"));
		messages.Add("Strata 17", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA18_1"));
		// Keys named for other stages can be reused: Strata 18 repeats DIAL_STRATA14_1, and Strata
		// 20, 28, 30 and 31 likewise pull in earlier stage keys, each as its own entry in that
		// stage's list.
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA14_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_8"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_5"));
		messages.Add("Strata 18", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA19_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_4"));
		messages.Add("Strata 19", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA20_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_EGYPT_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA10_1"));
		messages.Add("Strata 20", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA21_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_3"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_9"));
		messages.Add("Strata 21", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA22_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_1"));
		messages.Add("Strata 22", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA23_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ASSORTED_7"));
		messages.Add("Strata 23", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA24_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_2"));
		messages.Add("Strata 24", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA25_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_10"));
		messages.Add("Strata 25", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA26_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_12"));
		messages.Add("Strata 26", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA27_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_10"));
		messages.Add("Strata 27", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA28_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA4_1"));
		messages.Add("Strata 28", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA29_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ATLANTIS_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_11"));
		messages.Add("Strata 29", msg);

		//-----
		msg = new List<string>();
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA30_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA9_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_12"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_5"));
		messages.Add("Strata 30", msg);


		//-----
		msg = new List<string>();
		// The last stage holds the longest list, twelve lines, mixing its own two keys with
		// ending, death, amulet lore, lore, stage and open keys.
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA31_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA31_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_ENDING_2"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_DEATH_7"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_DEATH_5"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_DEATH_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_4"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_3"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_AMULET_LORE_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_LORE_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_STRATA4_1"));
		msg.Add(Singleton<GameManager>.Instance.StrFactory.GetString("DIAL_OPEN_7")); 
		messages.Add("Strata 31", msg);


	}

	/// <summary>
	/// Returns the list stored for the stage whose key GetLastLocked reports, or null. Example: if
	/// that pair's Key is "Strata 5", the result is the five-line list built above, starting with
	/// the DIAL_STRATA5_1 text; a key such as "Strata 32" yields null.
	/// </summary>
	public List<string> GetDialogue()
	{

		// Only the count of this dictionary is used, as a gate before the lookup.
		Dictionary<string,StrataData> dict = Singleton<GameManager>.Instance.Stages.UnlockedList;

		// With no unlocked stage, null is returned before GetLastLocked is ever called.
		if(dict.Count == 0)
			return null;

		// The key must match the "Strata N" spelling exactly, including the space, because the
		// default string comparer is ordinal and case-sensitive.
		string key = Singleton<GameManager>.Instance.Stages.GetLastLocked().Key;

		// This check guards the indexer below, which would otherwise throw KeyNotFoundException
		// for an unknown key.
		if(!messages.ContainsKey(key))
			return null;

		// The stored list itself is returned, not a copy, so a caller that changes it changes the
		// entry kept in messages.
		return messages[key];

	}

	/// <summary>
	/// Unity calls this when another collider enters a trigger collider on this object; only
	/// objects with a Digger component refresh the dialogue.
	/// </summary>
	void OnTriggerEnter( Collider other )
	{
		Digger d = other.gameObject.GetComponent<Digger>();
		// Unity's bool conversion is false when no Digger was found, so every other collider is
		// ignored.
		if(d)
		{
			UpdateDialogues();
		}
	}

	/// <summary>
	/// Overwrites dialogueTrigger.messages on every call, including with null when GetDialogue
	/// finds nothing, so lines from a previous stage do not linger.
	/// </summary>
	public void UpdateDialogues()
	{
		dialogueTrigger.messages = GetDialogue();
	}
}
