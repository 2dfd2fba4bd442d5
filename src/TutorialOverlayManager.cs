/*
 * Shows one tutorial overlay at a time: ActiveOverlay hides every entry in overlays and then
 * activates the one at the given index, which must be inside the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialOverlayManager : MonoBehaviour
{
    public List<GameObject> overlays = new List<GameObject>();
    
    public void ActiveOverlay(int overlay)
    {
        DisableOverlays();
        Debug.Log("Active overlay: " + overlays[overlay] + string.Empty);
        overlays[overlay].SetActive(true);
    }
    public void DisableOverlays()
    {
        for (int i = 0; i < overlays.Count; i++)
        {
            overlays[i].SetActive(false);
        }
    }
}
