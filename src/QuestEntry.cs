using UnityEngine;

public class QuestEntry : MonoBehaviour {
	public UILabel questLabel;
	public UILabel rewardsLabel;
	public UILabel progressLabel;
	public UISlider visualProgress;
	
	/// <summary>
	/// Single-award text uses the item name as given; with several awards an award that is not an
	/// AddInvCommand shows its message.
	/// </summary>
	public void ResolveContent(GameQuest quest) {
		questLabel.text = quest.GetMessage();
		rewardsLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_REWARDS")+" ";
		TreasureCommand[] awards = quest.treasures;
		// Later entries are cloned from the first, so a label it hid is shown again.
		NGUITools.SetActiveSelf(rewardsLabel.gameObject, true);
		if(awards == null || awards.Length == 0) {
			NGUITools.SetActiveSelf(rewardsLabel.gameObject, false);
		} else if(awards.Length == 1) {
			if(awards[0] is AddInvCommand) {
				AddInvCommand a = (AddInvCommand)awards[0];
				rewardsLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_REWARD")+" "+
					a.GetItem()+" x "+a.GetItemNum();
			} else {
				rewardsLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_REWARD")+" "+
					awards[0].GetMessage();
			}
		} else {
			rewardsLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_REWARD")+" ";
			for(int i=0; i<awards.Length; i++) {
				AddInvCommand current = awards[i] as AddInvCommand;
				if(i > 0) rewardsLabel.text += ", ";
				if(current == null) {
					rewardsLabel.text += awards[i].GetMessage();
					continue;
				}
				// The localisation key is built as the item name followed by " - Name".
				rewardsLabel.text += Singleton<GameManager>.Instance.StrFactory.GetString(current.GetItem()+" - Name")+
					" x "+current.GetItemNum();
			}
		}
		
		if(!string.IsNullOrEmpty(quest.GetProgressMessage())) {
			NGUITools.SetActiveSelf(progressLabel.gameObject, true);
			progressLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_PROGRESS")+" "+quest.GetProgressMessage();
			visualProgress.value = quest.GetProgress();
		} else {
			NGUITools.SetActiveSelf(progressLabel.gameObject, false);
		}
	}
}
