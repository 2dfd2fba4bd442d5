/*
 * Init copies an AlertData's texts into the screen, selects the first navigation item and shows
 * the cancel button only when the data has a cancel. Both button handlers end in Answer, which
 * closes the screen first and then calls the stored callback with true for accept or false for
 * cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using welvalin.ui;

/// <summary>
/// A modal alert: shows its texts and calls back with the user's answer when a button closes it.
/// </summary>
public class AlertScreen : ScreenBase
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text secondTitleText;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text cancelText;
    [SerializeField]
    private Text acceptText;
    [SerializeField]
    private GameObject cancelButton;

    private System.Action<bool> onAnswer;

    public void Init(System.Action onClose, AlertData data)
    {
        // Adapts a no-argument close callback: which button was pressed is dropped, and a null
        // onClose is allowed.
        Init((bool accepted) =>
        {
            if (onClose != null)
                onClose();
        }, data);
    }

    public void Init(System.Action<bool> onAnswer, AlertData data)
    {
        this.onAnswer = onAnswer;
        navigation.SelectFirstItem();
        titleText.text = data.title;
        secondTitleText.text = data.secondTitle;
        messageText.text = data.message;
        cancelText.text = data.cancelButton;
        acceptText.text = data.acceptButton;
        cancelButton.SetActive(data.HasCancel());
    }

    private void BtnAccept()
    {
        Answer(true);
    }

    private void BtnCancel()
    {
        Answer(false);
    }

    private void Answer(bool accepted)
    {
        System.Action<bool> callback = onAnswer;
        // Cleared before closing, so a second press after the first answer finds no callback and
        // the answer reaches the caller at most once.
        onAnswer = null;
        CloseScreen();
        if (callback != null)
            callback(accepted);
    }
}
