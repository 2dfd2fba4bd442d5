/*
 * Drives one store pack button. create fills the labels from localized keys, chooses gold or
 * real-money pricing, picks the promo or normal background and flags the onboarding pack. A parent
 * store calls create first. It then switches the visual state through selectPackage, unselectPack,
 * disabledPack, focusPack and hideFocusPack, each of which swaps the background sprite or fades
 * the item's CanvasGroup with DOTween. A pointer press reports the button through OnClickDone, so
 * the caller decides what selection means.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using welvalin.util;
using UnityEngine.EventSystems;
using System;
using I2.Loc;

public class BtnPackItem : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private GameObject item;

    [SerializeField]
    private GameObject titleText;

    [SerializeField]
    private GameObject priceGoldLabel;

    [SerializeField]
    private GameObject priceCurrencyLabel;

    [SerializeField]
    private GameObject iconGold;

    [SerializeField]
    private GameObject handPointer;

    [SerializeField]
    private Image Background;

    /// <summary>
    /// Invoked with this button on pointer down; while it is null, presses do nothing.
    /// </summary>
    public Action<BtnPackItem> OnClickDone;

    /// <summary>
    /// Set by create for promo packs; unselectPack then leaves the current alpha as it is instead
    /// of dimming to 0.7.
    /// </summary>
    private bool CheckPromo = false;

    /// <summary>
    /// True only for pack id 3 while the user's onboardingStore value is 0; create recomputes it
    /// each time it runs.
    /// </summary>
    private bool isOnboardingPack = false;

    private bool isGoldItem = false;

    public int id { get; private set; }

    public string packStoreId { get; private set; }

    public int packsOnPack { get; private set;}

    public int priceGoldPack { get; private set; }

    public string realPriceString { get; private set; }

    public int realPricePackInt { get; private set; }

    public string realCurrency { get; private set; }

    public E_GameExpansions Expansion = E_GameExpansions.VANILLA;

    /// <summary>
    /// Resources paths for the three background sprites, loaded again on every state change.
    /// </summary>
    string backgroundPromo = "UI/Store/buttonPackPromoRed";
    string backgroundNormal = "UI/Store/buttonPackNormal";
    string backgroundSelected = "UI/Store/buttonPackSelected";

    #region innerElements

    string packContentText = string.Empty;

    #endregion


    public bool CheckIsGold()
    {
        return isGoldItem;
    }

    public bool CheckIsOnboardingPack()
    {
        return isOnboardingPack;
    }

    /// <summary>
    /// gold and isPromo are integer flags. gold equal to 1 means the pack is priced in gold, and
    /// any other value means real money. isPromo equal to 0 means normal, and any other value means
    /// promo. Title and content come from the keys Store/PackTitle_ and Store/PackContent_ followed
    /// by id, so id 5 reads Store/PackTitle_5.
    /// </summary>
    public void create( int id, string packageId, string realPrice, int realPricePackInt, string currency, int priceGold, int gold, int isPromo, int packsIn, E_GameExpansions expansion)
    {
        this.id = id;
        packsOnPack = packsIn;
        packStoreId = packageId;
        priceGoldPack = priceGold;
        realPriceString = realPrice;
        realCurrency = currency;
        Expansion = expansion;
        this.realPricePackInt = realPricePackInt; 

        item.name = "pack_" + id.ToString() + string.Empty;

        titleText.GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("Store/PackTitle_" + id.ToString());

        packContentText = ScriptLocalization.Get("Store/PackContent_" + id.ToString());

        // Only one of the two price labels stays active. A gold pack shows priceGold; otherwise
        // the preformatted realPrice string is shown as given.
        if (gold == 1)
        {
            isGoldItem = true;
            priceCurrencyLabel.SetActive(false);
            priceGoldLabel.GetComponent<TextMeshProUGUI>().text = priceGold.ToString();
        }
        else
        {
            isGoldItem = false;
            priceGoldLabel.SetActive(false);
            priceCurrencyLabel.GetComponent<TextMeshProUGUI>().text = realPrice;
        }

        if (isPromo == 0)
        {
            Background.sprite = Resources.Load<Sprite>(backgroundNormal);
        }
        else
        {
            Background.sprite = Resources.Load<Sprite>(backgroundPromo);
            CheckPromo = true;
        }

        // Must run after isGoldItem is set above, because checkIfGold does nothing for real-money
        // packs.
        checkIfGold(priceGold);

        isOnboardingPack = false;

        // The hand pointer starts hidden; only focusPack shows it.
        handPointer.SetActive(false);

        if (id == 3 && Singleton<UserDataController>.instance.userData.onboardingStore == 0)
        {
            isOnboardingPack = true;
        }
    }

    /// <summary>
    /// Compares the gold price with the user's current gold. A price of 500 against 300 owned
    /// disables the button and turns the gold label red, while 300 against 300 stays pressable. It
    /// uses the Button on this object, not the one on item that the state methods use.
    /// </summary>
    private void checkIfGold(int gold)
    {
        if (isGoldItem)
        {
            if (gold > Singleton<UserDataController>.instance.userData.gold)
            {
                GetComponent<Button>().interactable = false;
                priceGoldLabel.GetComponent<TextMeshProUGUI>().color = Color.red;
            }
            else
            {
                GetComponent<Button>().interactable = true;
            }
        }
    }

    public void selectPackage()
    {
        Background.sprite = Resources.Load<Sprite>(backgroundSelected);
        item.GetComponent<CanvasGroup>().DOFade(1f, 0.1f);

        animatePacksOnScreen();
    }

    public void setInteractableButton()
    {
        item.GetComponent<Button>().interactable = true;
    }

    public void unselectPack()
    {
        Background.sprite = Resources.Load<Sprite>(backgroundNormal);

        if (!CheckPromo)
        {
            item.GetComponent<CanvasGroup>().DOFade(0.7f, 0.2f);
        }
        
    }

    /// <summary>
    /// Dims the item to 0.3 and disables the item's Button. setInteractableButton re-enables the
    /// button but leaves the alpha and sprite unchanged.
    /// </summary>
    public void disabledPack()
    {
        Background.sprite = Resources.Load<Sprite>(backgroundNormal);
        item.GetComponent<CanvasGroup>().DOFade(0.3f, 0.2f);     
        item.GetComponent<Button>().interactable = false;
    }

    public void focusPack()
    {
        // Pulses alpha between the current value and 0.7 forever; hideFocusPack kills this
        // looping tween and fades to 1.
        item.GetComponent<CanvasGroup>().DOFade(0.7f, 0.2f).SetLoops(-1, LoopType.Yoyo);

        handPointer.SetActive(true);
        handPointer.GetComponent<RectTransform>().DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.3f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Undoes focusPack. DOKill stops the infinite yoyo loops on both targets, which would
    /// otherwise keep running. The item then fades back to 1 and shows the selected background.
    /// </summary>
    public void hideFocusPack()
    {
        item.GetComponent<CanvasGroup>().DOKill();
        item.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);

        handPointer.GetComponent<RectTransform>().DOKill();
        handPointer.SetActive(false);

        Background.sprite = Resources.Load<Sprite>(backgroundSelected);
    }

    public void hide()
    {
        item.SetActive(false);
    }

    public void show()
    {
        item.SetActive(true);
    }

    private void animatePacksOnScreen()
    {        
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClickDone != null)
        {
            OnClickDone(this);
        }
    }
}
