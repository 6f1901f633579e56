/*
 * Shows the end-of-strata goals report. Awake enters modal input mode. Start writes the title,
 * wires the close button and fills rows from GameManager.Rewards. Each shown quest uses the next
 * slot of the parallel label and icon arrays, and leftover slots are hidden. Pressing close
 * resolves the rewards, and releasing it leaves modal mode and destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class QuestCompletePanel : MonoBehaviour {
	public UILabel titleLabel;
	public GameObject closeButton;
	
	public UIWidget[] rewardWidgets;
	public UILabel[] missionLabels;
	public UISprite[] missionIcons;
	public UISprite[] completionIcons;
	public UILabel[] progressLabels;
	public UILabel[] rewardLabels;
	
	public UILabel treasuresLabel;
	
	void Awake() {
		StrataHUDManager.GUI_INPUT_MODE = true;
		Singleton<GameManager>.Instance.NotifyModal(true);
	}
	
	void Start() {
		titleLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_GOALS_REPORT");
		InitCloseButton();
		PopulateGrid();
	}
	
	public void PopulateGrid() {
		// Next free row slot; it only advances for shown quests, so every array must hold at least
		// as many entries as quests shown.
		int renewAt = 0;
		
		Dictionary<string, List<QuestData>> questsProgress = Singleton<GameManager>.Instance.QuestsProgress;
		for (int i = 0; i < Singleton<GameManager>.Instance.Rewards.Count; i++) {
			QuestData current = Singleton<GameManager>.Instance.Rewards[i];
			// The treasure total comes from the first reward's strata, whose scene must be a key
			// in completedStrata. For example, 3 found of 5 gives "3 / 5" followed by the
			// treasures text.
			if (i == 0) {
				StrataStats stat = Strata.completedStrata[current.strataScene];
				treasuresLabel.text = stat.treasureFound.ToString()+" / "+
					stat.treasureNum.ToString()+" "+Singleton<GameManager>.Instance.StrFactory.GetString("UI_TREASURES");
			}
			
			if (questsProgress.ContainsKey(current.strataScene)) {
				QuestData q = questsProgress[current.strataScene].SingleOrDefault(d => d.index == current.index);
				if (q != null && q.resolved) {
					// A quest already resolved in saved progress is skipped, and the next quest
					// takes its slot.
					continue;
				}
			}
			
			missionLabels[renewAt].text = current.message;
			missionIcons[renewAt].spriteName = 
				Singleton<GameManager>.Instance.IconManager.GetSprite(current.iconSprite);
			completionIcons[renewAt].spriteName = current.resolved ? "DiggerQuestCheck" : "DiggerQuestX";
			progressLabels[renewAt].text = current.progressMessage;
			rewardLabels[renewAt].text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_REWARD");
			// The first reward is joined with a space and later ones with commas, so rewards A and
			// B read as the reward text, then " A, B".
			for (int j = 0; j < current.rewards.Count; j++) {
				if ( j == 0 ) {
					rewardLabels[renewAt].text += " "+current.rewards[j].GetMessage();
				} else {
					rewardLabels[renewAt].text += ", "+current.rewards[j].GetMessage();
				}
			}
			
			renewAt++;
		}
		
		// With 4 widgets and 2 shown quests, widgets 2 and 3 are hidden.
		for (int i = renewAt; i < rewardWidgets.Length; i++) {
			NGUITools.SetActiveSelf(rewardWidgets[i].gameObject, false);
		}
	}
	
	public void InitCloseButton() {
		UILabel label = closeButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_CLOSE");
		
		UIEventListener listener = UIEventListener.Get(closeButton);
		if (listener) {
			// Assigned with "=", replacing any earlier press handler. Rewards are resolved on
			// press-down, before the release closes the panel.
			listener.onPress = delegate(GameObject go, bool pressed) {
				if (pressed) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
					Singleton<GameManager>.Instance.ResolveRewards();
				} else {
					StrataHUDManager.GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.NotifyModal(false);
					NGUITools.Destroy(gameObject);
				}
			};
		}
	}
}
