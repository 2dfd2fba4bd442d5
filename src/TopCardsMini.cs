/*
 * Shows one card's art as a small tile and forwards pointer presses and releases to two separate
 * callbacks, passing the tile itself.
 */
using welvalin.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TopCardsMini : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private GameObject item;
    public string cardShownID;
    private string artCode;
    private int RandomSelected;
    private bool enabled = true;

    public Action<TopCardsMini> OnClickDone;
    public Action<TopCardsMini> OnPointerUps;

    private List<int> DDBBCards = new List<int>();
        
    /// <summary>
    /// With an empty id, the art is loaded under a fixed code and the previous cardShownID is kept.
    /// Otherwise, the art code is the Id from the card database entry for that id, not the id
    /// itself.
    /// </summary>
    public void Configure(string id) {
        if (id != string.Empty) {
            cardShownID = id;
            artCode = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(cardShownID).Id;
        } else {
            artCode = "0000";
        }
        
        item.GetComponent<Image>().sprite = Resources.Load<Sprite>(GameConstants.CardsPath + artCode);
    }
    
    /// <summary>
    /// A press raises OnClickDone and a release raises OnPointerUps; each is skipped when
    /// unassigned.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if (OnClickDone != null) {
            OnClickDone(this);
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (OnPointerUps != null) {
            OnPointerUps(this);
        }
    }
}
