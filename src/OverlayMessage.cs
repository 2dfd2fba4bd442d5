/*
 * Component holding a UI Text label whose contents setText replaces.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayMessage : MonoBehaviour
{
    public Text LabelText;

    public void setText(string text)
    {
        LabelText.text = text;
    }

}
