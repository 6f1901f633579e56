using System.Collections;

/// <summary>
/// Builds a monster's path of PathData steps and keeps a budget of retries.
/// </summary>
public abstract class PathCreator {
	public abstract void CreatePath(ArrayList path, Digger digger);
	public abstract void TrimPath(ArrayList path, Digger digger);
	public abstract void ConsumeRetryCount();
	public abstract void ResetRetryCount();
	public abstract bool RetryLimitReached();
}
