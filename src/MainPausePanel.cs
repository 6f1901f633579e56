using UnityEngine;

/// <summary>
/// Holds the pause menu and the quest list, its direct children; either one closes the whole
/// wrapper.
/// </summary>
public class MainPausePanel : MonoBehaviour {
	public PausePanel pausePanel;
	public QuestPanel questPanel;

	public void Init(bool showPause, bool showQuests, bool metaLevel) {
		NGUITools.SetActiveSelf(pausePanel.gameObject, showPause);
		NGUITools.SetActiveSelf(questPanel.gameObject, showQuests);
		if (metaLevel)
			pausePanel.AdjustForMetaLevel();
	}
}
