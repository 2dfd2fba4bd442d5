/// <summary>
/// Player side; NONE comes last, so an unset value reads as LOCAL.
/// </summary>
public enum E_PlayerType
{
    LOCAL,
    RIVAL,
    NONE
}
