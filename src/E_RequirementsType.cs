/// <summary>
/// Requirement kinds are user power, cards power, score or WITH, with NONE as the default.
/// </summary>
public enum E_RequirementsType
{
    NONE,
    USER_POWER,
    CARDS_POWER,
    SCORE,
    WITH
}
