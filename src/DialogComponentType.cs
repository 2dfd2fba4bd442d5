/// <summary>
/// Three dialog component kinds, returned by IDialogComponentData.type() to identify the data.
/// </summary>
public enum DialogComponentType
{
    basicText,
    characterMessage,
    focus
}
