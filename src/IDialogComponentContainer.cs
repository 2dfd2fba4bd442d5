/// <summary>
/// A dialog component that also reports whether user input must be blocked.
/// </summary>
public interface IDialogComponentContainer : IDialogComponent
{
    bool needsToBlockUserInteraction();
}
