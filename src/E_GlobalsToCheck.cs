/// <summary>
/// Global conditions to check; NONE comes last, so the zero default is IS_ONLINE_GAME.
/// </summary>
public enum E_GlobalsToCheck
{
    IS_ONLINE_GAME,
    RIVAL_DISCONNECTED,
    GET_USER,
    LOCAL_OR_RIVAL_PASSED,
    LOCAL_PLAYED_CARD,
    RIVAL_PLAYED_CARD,
    RIVAL_PASSED_BOUT,
    NONE
}
