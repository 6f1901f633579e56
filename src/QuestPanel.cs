/*
 * Shows the current strata's quest list and treasure count. In the meta level Awake returns at
 * once, so no modal mode, label or close handler is set up. Otherwise the count is acquired
 * treasures plus local items that exist in the inventory, out of TotalFTNum. ResolveEntries fills
 * the scroll table, reusing the template entry for the first quest.
 */
using UnityEngine;
using System.Linq;

public class QuestPanel : MonoBehaviour {
	public UIScrollView scrollView;
	public UITable entryTable;
	public UILabel treasureLabel;
	public GameObject entryObj;
	public GameObject closeButton;
	/// <summary>
	/// True until the template entry has been filled by the first quest.
	/// </summary>
	private bool firstEntry = true;
	
	void Awake () {
		Strata currStrata = Singleton<GameManager>.Instance.CurrentStrata;
		if(currStrata.metaLevel) {
			return;
		}
		StrataHUDManager.GUI_INPUT_MODE = true;
		
		int amount = 0;
		if(Strata.acquiredTreasures != null && Strata.acquiredTreasures.Count > 0) {
			amount += Strata.GetAcquiredTreasures(true).Count;
		}
		
		// Local entries count only if their item name exists in the inventory factory.
		amount += currStrata.atLocal.Where(x => Singleton<GameManager>.Instance.InvFactory.ItemExists(x.itemName)).ToList().Count;
		treasureLabel.text = amount.ToString()+" / "
			+currStrata.TotalFTNum.ToString()+" "+Singleton<GameManager>.Instance.StrFactory.GetString("UI_TREASURES");
		Singleton<GameManager>.Instance.NotifyModal(true);
		InitCloseButton();
	}
	
	private void InitCloseButton() {
		closeButton.GetComponentInChildren<UILabel>().text = 
			Singleton<GameManager>.Instance.StrFactory.GetString("UI_OK");
		UIEventListener listener = UIEventListener.Get(closeButton);
		if (listener) {
			listener.onClick += delegate(GameObject obj) {
				Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				StrataHUDManager.GUI_INPUT_MODE = false;
				Singleton<GameManager>.Instance.NotifyModal(false);
				Singleton<GameManager>.Instance.StrataHud.ShowMainPanel();
				
				if (transform.parent.GetComponent<MainPausePanel>() != null) {
			    	NGUITools.Destroy(transform.parent.gameObject);
				} else {
					NGUITools.Destroy(gameObject);
				}
			};
		}
	}
	
	public void ResolveEntries(GameQuest[] quests) {
		// With no quests the template is removed, the loop runs zero times, and the table is still
		// repositioned.
		if(quests == null || quests.Length == 0) {
			NGUITools.Destroy(entryObj);
		}
		foreach(GameQuest current in quests ?? new GameQuest[0]) {
			// The first quest fills the template itself; every later quest gets a child cloned
			// from the template.
			if(firstEntry) {
				firstEntry = false;
				QuestEntry entry = entryObj.GetComponent<QuestEntry>();
				entry.ResolveContent(current);
			} else {
				GameObject go = NGUITools.AddChild(entryTable.gameObject, entryObj);
				QuestEntry entry = go.GetComponent<QuestEntry>();
				entry.ResolveContent(current);
			}
		}
		entryTable.Reposition();
		scrollView.ResetPosition();
	}
}
