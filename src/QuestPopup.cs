/*
 * Introduces the strata's quests. Start enters modal mode, fills the rows and slides the popup in
 * over 1.5 seconds, unaffected by time scale. Only after the slide ends does a mouse click start
 * AnimateEnd. AnimateEnd fades each message and flies each counter and icon to the matching HUD
 * quest-progress slot. When the last icon's tween completes, modal mode ends, the main panel shows
 * and the popup is destroyed.
 */
using UnityEngine;
using Holoville.HOTween;

public class QuestPopup : MonoBehaviour {

	public GameObject[] questEntry;
	public UILabel[] questMessages;
	public UISprite[] icons;
	public UILabel[] counters;
	private Strata strata;
	private StrataHUDManager strataHud;
	/// <summary>
	/// Set only when the slide-in finishes, so clicks during it are ignored.
	/// </summary>
	private bool started = false;
	
	void Start () {
		strata = Singleton<GameManager>.Instance.CurrentStrata;
		strataHud = Singleton<GameManager>.Instance.StrataHud;
		StrataHUDManager.GUI_INPUT_MODE = true;
		Singleton<GameManager>.Instance.NotifyModal(true);
		
		InitEntries();
		AnimateStart();
	}
	
	void Update() {
		if (started && Input.GetMouseButtonDown(0)) {
			// Cleared first so a single click starts the closing animation only once.
			started = false;
			AnimateEnd();
		}
	}

	public void AnimateStart() {
		this.transform.localPosition = new Vector3(-610f, 0f, 0f);
		HOTween.To( this.transform, 1.5f, 
			new TweenParms()
				.Prop("localPosition", Vector3.zero)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
				.OnComplete( delegate() {
					started = true;
				}));
	}
	
	public void AnimateEnd() {
		for (int i = 0; i < strata.Quests.Length; i++) {
			// questProgress needs an entry for each quest; the first label and sprite found,
			// inactive ones included, give the target positions.
			GameObject go = strataHud.questProgress[i];
			UILabel label = go.GetComponentsInChildren(typeof(UILabel), true)[0] as UILabel;
			Vector3 position = label.transform.position;
			UISprite sprite = go.GetComponentsInChildren(typeof(UISprite), true)[0] as UISprite;
			Vector3 iconPosition = sprite.transform.position;
			
			HOTween.To( questMessages[i], 1.5f, 
				new TweenParms().Prop("color", Color.clear)
					.UpdateType(UpdateType.TimeScaleIndependentUpdate));
			HOTween.To( counters[i].transform, 1.5f, 
				new TweenParms().Prop("position", position)
					.UpdateType(UpdateType.TimeScaleIndependentUpdate));
			HOTween.To( counters[i], 1.5f, 
				new TweenParms().Prop("fontSize", 20)
					.UpdateType(UpdateType.TimeScaleIndependentUpdate));
			HOTween.To( icons[i].transform, 1.5f, 
				new TweenParms().Prop("position", iconPosition)
					.UpdateType(UpdateType.TimeScaleIndependentUpdate));
			
			TweenParms p = new TweenParms().Prop("width", 50).Prop("height", 50)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate);
			// Every tween lasts 1.5 seconds, so the cleanup is attached only to the last quest's
			// icon tween.
			if ( i == strata.Quests.Length - 1 ) {
				p.OnComplete( delegate() {
					StrataHUDManager.GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.NotifyModal(false);
					Singleton<GameManager>.Instance.StrataHud.ShowMainPanel();
					NGUITools.Destroy(gameObject);
				});
			}
			HOTween.To( icons[i], 1.5f, p);
		}
	}
	
	public void InitEntries() {
		int renewAt = 0;
		// qJust marks that a find quest has already been listed; justNum keeps its itemNum.
		bool qJust = false;
		int justNum = 0;
		for (int i = 0; i < strata.Quests.Length; i++) {
			GameQuest q = strata.Quests[i];
			icons[i].spriteName = Singleton<GameManager>.Instance.IconManager.GetSprite(q.iconSprite);
			counters[i].text = q.GetProgressMessage();
			
			// A find quest counts only if its item name equals the localized amulet name.
			bool qIsFind = q is FindQuest && ((FindQuest)q).itemName == 
				Singleton<GameManager>.Instance.StrFactory.GetString("Amulet - Name");
			// The first row is labelled as the goal and later rows as bonuses.
			if(renewAt == 0) {
				questMessages[i].text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_GOAL")+": "+q.GetMessage();
			} else {
				// A later amulet find quest shows what remains: if the first one needed 3 and this
				// one 5, it shows 2. justNum is not updated here, so every later one subtracts
				// from the first.
				if(qIsFind && qJust) {
					FindQuest q2 = (FindQuest)q;
					questMessages[i].text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_BONUS")+": "+
						Singleton<GameManager>.Instance.StrFactory.GetString("MSG_FIND_QUEST2", 
							new string[] {(q2.itemNum - justNum).ToString(), q2.itemName});
					renewAt++;
					continue;
				}
				questMessages[i].text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_BONUS")+": "+q.GetMessage();
			}
			if(qIsFind) {
				justNum = ((FindQuest)q).itemNum;
				qJust = true;
			}
			renewAt++;
		}
		// Entries beyond the quest count are hidden.
		for (int i = renewAt; i < questEntry.Length; i++) {
			NGUITools.SetActiveSelf(questEntry[i], false);
		}
	}
}
