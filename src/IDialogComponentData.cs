/// <summary>
/// Data for a dialog component, telling which DialogComponentType it describes.
/// </summary>
public interface IDialogComponentData
{
    DialogComponentType type();
}
