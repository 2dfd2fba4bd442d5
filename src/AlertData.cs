/// <summary>
/// An alert's texts: title, second title, message, and its buttons. With one button there is no
/// cancel; a cancel text of "null" hides the cancel button too.
/// </summary>
public class AlertData
{
    public string title;
    public string secondTitle;
    public string message;
    public string cancelButton;
    public string acceptButton;

    public AlertData()
    {
    }

    public AlertData(string title, string secondTitle, string message, string button)
        : this(title, secondTitle, message, null, button)
    {
    }

    public AlertData(string title, string secondTitle, string message, string cancelButton, string acceptButton)
    {
        this.title = title;
        this.secondTitle = secondTitle;
        this.message = message;
        this.cancelButton = cancelButton;
        this.acceptButton = acceptButton;
    }

    public bool HasCancel()
    {
        return !string.IsNullOrEmpty(cancelButton) && cancelButton != "null";
    }
}
