/// <summary>
/// Two tutorial hand kinds: SIMPLE_HAND is the zero default, and DRAG_HAND is one.
/// </summary>
public enum E_TutorialHandType
    {
        SIMPLE_HAND,
        DRAG_HAND
    }
