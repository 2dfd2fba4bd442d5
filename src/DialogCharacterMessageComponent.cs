/*
 * Shows a character's list of texts one at a time and reveals each one word by word. newWithData
 * wraps data.texts in an enumerator. show() fades the panel in, moves the enumerator to the first
 * text and starts the reveal. Each showNextState call either completes the running reveal or
 * advances to the next text. After the last text has been fully shown, the next call sets
 * finished. A flare CanvasGroup pulses for as long as the object lives.
 */
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class DialogCharacterMessageComponent : MonoBehaviour, IDialogComponent {

    private bool finished  = false;
    Text label;
    CharacterDialogData data;
    IEnumerator<string> texts;

    float initialY;

    public CanvasGroup flareMessage;

    private IEnumerator textAnimationCoroutine;

	public DialogCharacterMessageComponent()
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

    public static DialogCharacterMessageComponent newWithData(CharacterDialogData data)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/DialogCharacterMessageComponent")) as GameObject;
        DialogCharacterMessageComponent component = obj.GetComponent<DialogCharacterMessageComponent>();
        component.label = component.transform.Find("TextLabel").gameObject.GetComponent<Text>();
        component.texts = (data.texts as IEnumerable<string>).GetEnumerator();
        component.data = data;
        return component;
    }

   /// <summary>
   /// Appends one word plus a space every 0.01 s, then writes the exact text so the trailing space
   /// disappears. For example, "Hi there" shows "Hi ", then "Hi there ", then "Hi there". Ending on
   /// the exact string is what lets showNextState detect a finished reveal by comparing the label
   /// with texts.Current.
   /// </summary>
   IEnumerator addTextToLabelAnimated(string text)
    {
        String[] words = text.Split(' ');

        foreach (string word in words)
        {
            label.text+= word+" ";
            yield return new WaitForSeconds(0.01f);
        }

        label.text = text;
    }
	public void show(Action onComplete){
        label.text = string.Empty;
		RectTransform parentRect = ((RectTransform)parent.transform);
		transform.SetParent(parent);
        animateFlare();

		gameObject.GetComponent<CanvasGroup> ().DOFade (1.0f, 0.3f).OnComplete (() => {
			// The enumerator starts before its first element, so it must move once before Current
			// is read.
			texts.MoveNext();
			showNextText();
			onComplete ();
		});
    }

    public void hide(Action onComplete)
    {
	 	// Unlike the basic text component, hiding does not set finished.
	 	gameObject.GetComponent<CanvasGroup>().DOFade(0.0f, 0.2f).OnComplete(() => {
			hidden = true;
			onComplete ();
		});
    }
    void animateFlare()
    {
        // Loops forever (-1), fading back and forth between the flare's starting alpha and 0.7.
        flareMessage.DOFade(0.7f, 0.9f).SetLoops(-1, LoopType.Yoyo);
    }

    void showNextText()
    {
        label.text = string.Empty;
        textAnimationCoroutine = addTextToLabelAnimated (texts.Current);
        StartCoroutine(textAnimationCoroutine);
    }

    public void showNextState()
    {
        if (finished) return;
        // An equal label means the reveal is complete, so this tap advances to the next text.
        if (label.text.Equals(texts.Current)){ //check if texts are the same 
            if (texts.MoveNext()) { //move the enumerator and if have any iteration more
                showNextText(); //shows the new text
            }
            else { // if doesn't have next component
                finished = true;
            }
        }
        else if(textAnimationCoroutine != null) {
            StopCoroutine (textAnimationCoroutine);
            textAnimationCoroutine = null;
            label.text = texts.Current;
        }
    }

    public bool hasFinished()
    {
        return finished;
    }

}
