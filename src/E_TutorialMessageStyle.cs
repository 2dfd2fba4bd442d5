/// <summary>
/// Tutorial message box sizes; NONE comes last, so zero defaults to MESSAGEBOX_BIG.
/// </summary>
public enum E_TutorialMessageStyle
{
    MESSAGEBOX_BIG,
    MESSAGEBOX_MINI,
    NONE
}
