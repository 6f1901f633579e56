/// <summary>
/// Stored as an int in PlayerPrefs, so OFF stays 0.
/// </summary>
public enum VolumeLevel {
	OFF,
	LOW,
	MED,
	HIGH,
	NONE
}
