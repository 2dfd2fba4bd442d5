/// <summary>
/// Whose turn it is; NONE comes last, so the zero default is LOCAL.
/// </summary>
public enum E_Turn
{
    LOCAL,
    RIVAL,
    NONE
}
