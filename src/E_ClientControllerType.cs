/// <summary>
/// Who controls a client: AI, tutorial, local, online, replay or test bot.
/// </summary>
public enum E_ClientControllerType
{
    NONE,
    AI,
    TUTORIAL,
    LOCAL,
    LOCALONLINE,
    RIVALONLINE,
    REPLAY,
    LOCAL_TUTORIAL,
    TEST_BOT
}
