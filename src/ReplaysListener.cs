/// <summary>
/// Told by Replays when a recording fails.
/// </summary>
public interface ReplaysListener
{
	void ReplayRecordError();
}
