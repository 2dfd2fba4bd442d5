/*
 * A dialog piece that shows, hides and steps through states, reporting when it has finished
 * through callbacks or hasFinished.
 */
using UnityEngine;

public interface IDialogComponent
{
    void show(System.Action onComplete);
    void hide(System.Action onComplete);
    void showNextState();
    bool hasFinished();
    Transform parent { get; set; }
    bool hidden { get; set; }
}
