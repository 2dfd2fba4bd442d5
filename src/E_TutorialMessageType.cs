/// <summary>
/// Tutorial message kinds, where BLOCKING_MESSAGE is the zero default and the other is a normal
/// message.
/// </summary>
public enum E_TutorialMessageType
{
    BLOCKING_MESSAGE,
    NORMAL_MESSAGE
}
