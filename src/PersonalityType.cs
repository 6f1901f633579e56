/// <summary>
/// Only PATROL monsters get a path creator.
/// </summary>
public enum PersonalityType {
	PATROL
}
