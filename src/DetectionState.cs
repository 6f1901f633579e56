/// <summary>
/// Two states, NORMAL and ALERT; as declared, NORMAL is 0 and ALERT is 1.
/// </summary>
public enum DetectionState {
	NORMAL,
	ALERT
}
