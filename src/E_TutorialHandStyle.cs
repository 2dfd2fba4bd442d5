/// <summary>
/// Tutorial hand styles; NONE comes last, so zero defaults to DRAGGABLE_BOX.
/// </summary>
public enum E_TutorialHandStyle
{
    DRAGGABLE_BOX,
    SIMPLE,
    NONE
}
