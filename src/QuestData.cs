using System.Collections.Generic;

/// <summary>
/// A quest of a stage as the meta level keeps it: its progress and the rewards it pays once
/// resolved. save is not written to the XML.
/// </summary>
public class QuestData {
	public string strataScene;
	public int index;
	public QuestType type;
	public bool save;
	public string message;
	public string iconSprite;
	public string progress;
	public string progressMessage;
	public List<TreasureCommand> rewards;
	public bool resolved;
}
