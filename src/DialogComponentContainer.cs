/*
 * Drives a list of dialog components as a single unit. show() gives every component the
 * container's parent and starts them all, then calls onComplete immediately without waiting for
 * their fades. hide() reports completion once every component is hidden. hasFinished and
 * showNextState apply to all components.
 */
using System;
using System.Linq;
using System.Collections.Generic;


public class DialogComponentContainer : IDialogComponentContainer
{
    List<IDialogComponent> components;
    bool blockUserInteraction;

    public DialogComponentContainer(List<IDialogComponent> components, bool blockUserInteraction=true)
    {
        this.components = components;
        this.blockUserInteraction = blockUserInteraction;
    }

    public UnityEngine.Transform parent
    {
        get;
        set;
    }

    public bool hidden
    {
        get;
        set;
    }

    public bool needsToBlockUserInteraction()
    {
        return blockUserInteraction;
    }
    
    bool allComponentsHidden()
    {
        // True when no component still has hidden == false; an empty list counts as all hidden.
        return !components.Select(component => component.hidden).Any(finished => !finished);
    }

    public void show(Action onComplete)
    {
        components.ForEach(component => component.parent = parent);
        components.ForEach(component => component.show(() => {}));
        // Called synchronously, before any component's fade-in has finished.
        onComplete();
    }

    public void hide(Action onComplete)
    {
        // Every component's callback checks the whole list, so onComplete runs once the last
        // component has hidden itself. An empty list never calls it.
        components.ForEach(component => component.hide(() => {
            if(allComponentsHidden()) onComplete();
        }));
    }

    public bool hasFinished()
    {
        // True only when every component has finished; an empty list returns true.
        return !components.Select(component => component.hasFinished()).Any(finished => !finished);
    }

    public void showNextState()
    {
        components.ForEach(component => component.showNextState());
    }

}
