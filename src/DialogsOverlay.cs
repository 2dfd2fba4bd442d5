/*
 * Creates dialogs under a shared parent and tracks the ones still live. For a blocking dialog, the
 * caller's onComplete runs after the user has tapped through and the dialog has hidden. For a
 * non-blocking one, it runs when show completes, which happens immediately because the container
 * calls back synchronously. checkTutorialOverlays scans the first component's text for a "size=NN"
 * marker and activates the matching tutorial overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

public class DialogsOverlay
{
    Transform parent;
    List<DialogMessage> currentDialogs = new List<DialogMessage>();

    public DialogsOverlay(Transform parent)
    {
        this.parent = parent;
    }

    public void showDialogWithData(DialogData dialogData, Action onComplete)
    {
        checkTutorialOverlays (dialogData);
        var container = DialogComponentFactory.createMainComponentFromDialogData(dialogData);
        var message = DialogMessage.newDialog(container, parent);
        // Non-blocking dialogs stay in this list until hideAllDialogs clears it.
        currentDialogs.Add(message);

        // Only blocking dialogs remove themselves and report completion on hide.
        message.onComplete = () => {
            if(message.component.needsToBlockUserInteraction()) {
                currentDialogs.Remove(message);
                onComplete();
            }
        };

        message.show(() => {
            if(!message.component.needsToBlockUserInteraction())
                onComplete();
        });
    }

    public void hideAllDialogs()
    {
        // The list is cleared right away; the fades finish later.
        currentDialogs.ForEach(dialog => dialog.hide());
        currentDialogs.Clear();
    }

	/// <summary>
	/// Reads componentsData[0], so an empty component list throws; only the first component is
	/// examined.
	/// </summary>
	public void checkTutorialOverlays(DialogData dialog){
		if (dialog.componentsData [0].type () == DialogComponentType.basicText) {
			BasicTextDialogData dialogBasicText = (BasicTextDialogData)dialog.componentsData[0];
			int overlaysCount = GameObject.Find("OverlayManager").GetComponent<TutorialOverlayManager>().overlays.Count;
			// Tries ids 0 through overlaysCount inclusive, zero-padded to two digits. For example,
			// 3 looks for "size=03" and 12 for "size=12". The first match activates that overlay
			// and stops.
			for (int i = 0; i <= overlaysCount; i++) {
				int tagId = i;
				string overlayTag = "";
				if(tagId<10){
					overlayTag = "0" + tagId.ToString();
				}
				else {
					overlayTag = tagId.ToString();
				}
				if (dialogBasicText.text.Contains ("size=" + overlayTag)) {
					GameObject.Find("OverlayManager").GetComponent<TutorialOverlayManager>().ActiveOverlay(i);
					break;
				}
			}
		}
		// For character messages, only the first text (GetText) is searched.
		if (dialog.componentsData [0].type () == DialogComponentType.characterMessage) {
			CharacterDialogData dialogCharacterText = (CharacterDialogData)dialog.componentsData[0];
			int overlaysCount = GameObject.Find("OverlayManager").GetComponent<TutorialOverlayManager>().overlays.Count;
			for (int i = 0; i <= overlaysCount; i++) {
				int tagId = i;
				string overlayTag = "";
				if(tagId<10){
					overlayTag = "0" + tagId.ToString();
				}
				else {
					overlayTag = tagId.ToString();
				}
				if (dialogCharacterText.GetText().Contains ("size=" + overlayTag)) {
					GameObject.Find("OverlayManager").GetComponent<TutorialOverlayManager>().ActiveOverlay(i);
					break;
				}
			}
		}
	}
}
