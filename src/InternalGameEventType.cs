/// <summary>
/// Events the run fires through the same manager by casting to GameEventType; the values lie
/// outside GameEventType so they never match a mission objective.
/// </summary>
public enum InternalGameEventType
{
    Jump = 1000,
    DoubleJump
}
