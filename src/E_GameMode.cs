/// <summary>
/// Game modes, where the five tutorial stages are consecutive, from TUTORIAL_0 (5) to TUTORIAL_4
/// (9).
/// </summary>
public enum E_GameMode
{
    NONE,
    SINGLEPLAYER,
    ONLINE,
    CUSTOM,
    NO_INTRO,
    TUTORIAL_0,
    TUTORIAL_1,
    TUTORIAL_2,
    TUTORIAL_3,
    TUTORIAL_4
}
