/*
 * Value types describing dialogs. These are a plain text, a character message with several texts
 * and an optional avatar, and a whole dialog listing its components' data plus whether it blocks
 * user input.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public struct BasicTextDialogData : IDialogComponentData
{
    public BasicTextDialogData(string text)
    {
        this.text = text;
    }

    public DialogComponentType type()
    {
        return DialogComponentType.basicText;
    }

    public string text;
}

public struct CharacterDialogData : IDialogComponentData
{
    public CharacterDialogData(List<string> texts, Image avatar=null)
    {
        this.texts = texts;
        characterAvatar = avatar;
    }

    /// <summary>
    /// Returns only the first text and throws when the list is empty.
    /// </summary>
    public string GetText()
    {
        return texts[0];
    }

    public DialogComponentType type()
    {
        return DialogComponentType.characterMessage;
    }

    public List<string> texts;
    public Image characterAvatar;
}

public struct DialogData
{
    public DialogData(List<IDialogComponentData> componentsData, bool blockUserInteraction=true)
    {
        this.componentsData = componentsData;
        this.blockUserInteraction = blockUserInteraction;
    }

    /// <summary>
    /// Decides both whether the background blocker is shown and whether a tap that finishes the
    /// dialog hides it.
    /// </summary>
    public bool blockUserInteraction;
	public List<IDialogComponentData> componentsData;
}
