/// <summary>
/// Game expansion sets, with NONE as the zero default ahead of VANILLA and OUTCAST.
/// </summary>
public enum E_GameExpansions
{
    NONE,
    VANILLA,
    OUTCAST
}
