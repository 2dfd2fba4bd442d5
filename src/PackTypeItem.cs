/*
 * Carries a pack id, selection, cache and visibility flags, plus the expansion set by configure.
 * It reports pointer presses to OnClickDone with itself so a parent can react; with no listener
 * set, presses do nothing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using welvalin.util;
using UnityEngine.EventSystems;
using System;
using I2.Loc;

public class PackTypeItem : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private GameObject item;

    [SerializeField]
    public int packID;

    [SerializeField]
    public bool isSelected;

    [SerializeField]
    public bool isCached;

    [SerializeField]
    public bool isVisible;

    public Action<PackTypeItem> OnClickDone;
    public E_GameExpansions Expansion;

    public void configure(E_GameExpansions expansion)
    {
        Expansion = expansion;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClickDone != null)
        {
            OnClickDone(this);
        }
    }
}
