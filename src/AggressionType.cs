/// <summary>
/// A passive monster turns alert only when hit; an aggressive one also detects the digger.
/// </summary>
public enum AggressionType {
	PASSIVE,
	AGGRESSIVE
}
