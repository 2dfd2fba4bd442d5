/*
 * Hosts a component container inside a prefab and forwards taps to it. The background is active
 * only when the container blocks interaction. Each pointer-down advances the container. Once the
 * container reports finished, the hidding flag lets a hide start at most once, and only a blocking
 * dialog hides itself this way.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class DialogMessage : MonoBehaviour, IPointerDownHandler
{
    public IDialogComponentContainer component;
    public Action onComplete;
    public Transform parent; 
    GameObject background;
    bool hidding;

    public static DialogMessage newDialog(IDialogComponentContainer component, Transform parent)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/DialogMessage")) as GameObject;
        DialogMessage message = obj.GetComponent<DialogMessage>();
        message.component = component;
        message.background = message.transform.Find("background").gameObject;
        // Components attach under this message's transform, not under the outer parent.
        component.parent = message.transform;
        message.parent = parent;
        return message;
    }

    public void show(Action onComplete)
    {
        background.SetActive(component.needsToBlockUserInteraction());
        transform.SetParent(parent);
        component.show(() => onComplete());
    }

    public void hide()
    {
        // Uses the public onComplete field set by the caller, not the callback passed to show().
        component.hide(() => { if (onComplete != null) onComplete(); });
    }

    public void OnPointerDown(PointerEventData eventData)
    {
            component.showNextState();
            // The flag is set even for non-blocking dialogs, so later taps never trigger a hide.
            if(component.hasFinished() && !hidding) {
                hidding = true;
                if(component.needsToBlockUserInteraction())
                    hide();
            }
    }
}
