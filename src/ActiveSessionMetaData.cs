/// <summary>
/// Run-time data of a session created in this run; it is not saved. lastLevelSession links to
/// the session played before it, whatever its level, so the chain can be walked back.
/// </summary>
public class ActiveSessionMetaData {
	public string levelName;
	public LevelSession lastLevelSession;
}
