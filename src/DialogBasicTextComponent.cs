/*
 * Shows one fixed text as a dialog component. newWithData loads the prefab, finds the label and
 * stores the data; show() copies the text to the label, attaches the object under parent and fades
 * it in over 0.3 s. Both the fade-in and the fade-out end by setting finished, so the component
 * has no intermediate states and showNextState has nothing to advance.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class DialogBasicTextComponent : MonoBehaviour, IDialogComponent {

    private bool finished  = false;

    Text label;
    BasicTextDialogData data;

	public DialogBasicTextComponent()
	{
	}

    public bool hidden
    {
        get;
        set;
    }

    public Transform parent
    {
        get;
        set;
    }

    public static DialogBasicTextComponent newWithData(BasicTextDialogData data)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/DialogBasicTextComponent")) as GameObject;
        DialogBasicTextComponent component = obj.GetComponent<DialogBasicTextComponent>();
        component.label = component.transform.Find("TextLabel").gameObject.GetComponent<Text>();
        component.data = data;
		component.label.text.ToUpper ();
        return component;
    }

	public void show(Action onComplete){
		label.text = data.text;
		RectTransform parentRect = ((RectTransform)parent.transform);
		transform.SetParent(parent);
		// parent must be assigned before show() is called, because it is dereferenced just above.
		// The CanvasGroup fade is what makes the text visible.
		gameObject.GetComponent<CanvasGroup> ().DOFade (1.0f, 0.3f).OnComplete (() => {
			finished = true;
			onComplete ();
		});

    }

    public void hide(Action onComplete)
    {
		gameObject.GetComponent<CanvasGroup> ().DOFade (0.0f, 0.3f).OnComplete (() => {
			// hidden is set here, so a container waiting on allComponentsHidden can
			// complete through this component.
			hidden = true;
			finished = true;
			onComplete ();
		});
    }

    public void showNextState()
    {
    }

    public bool hasFinished()
    {
        return finished;
    }
}
