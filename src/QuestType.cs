/// <summary>
/// Three quest kinds; a default QuestType is FIND_QUEST, numbered 0.
/// </summary>
public enum QuestType {
	FIND_QUEST,
	KILL_QUEST,
	TRAVEL_QUEST
}
