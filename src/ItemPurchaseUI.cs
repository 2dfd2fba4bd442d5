/*
 * Shop entry view that shows a title, description and price and passes itself to a callback when
 * pressed. Init stores the values in properties with private setters and copies three of them into
 * the text fields. The callback fires on pointer down, not on release, and is cleared when the
 * object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ItemPurchaseUI : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private Text titleTxt;
    [SerializeField]
    private Text descriptionTxt;
    [SerializeField]
    private Text priceTxt;

    public Action<ItemPurchaseUI> OnClickDone;

    public string id { get; private set; }
    public string name { get; private set; }
    public string description { get; private set; }
    public string priceStr { get; private set; }

    

    public void Init(string id, string name, string description, string price, Action<ItemPurchaseUI> onclick)
    {
        this.OnClickDone = onclick;
        this.id = id;
        this.name = name;
        this.description = description;
        this.priceStr = price;
        titleTxt.text = this.name;
        descriptionTxt.text = this.description;
        priceTxt.text = priceStr;        
    }

    private void OnDestroy()
    {
        OnClickDone = null;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press before Init, or after OnDestroy has cleared the callback, does nothing.
        if (OnClickDone != null)
        {
            OnClickDone(this);
        }
    }

}
